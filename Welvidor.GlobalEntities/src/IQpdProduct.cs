/*
 * Contract for a product carrying Qpd server and class IDs, Qpd parameters and a method that
 * generates them, a handle and an info-text ID.
 */
namespace Welvidor.GlobalEntities
{
    public interface IQpdProduct
    {
        string QpdServerID { get; set; }
        string QpdClassId { get; set; }
        string ProductCode { get; set; }
        string QpdParams { get; set; }
        string GenerateQPDParams();       
        
        string Handle { get; set; }
        string InfoTextId { get; set; }
    }
}
