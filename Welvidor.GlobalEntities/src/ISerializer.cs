/*
 * Generic contract that turns a T into a string and back.
 */
namespace Welvidor.GlobalEntities
{
    public interface ISerializer<T>
    {
        string Serialize(T obj);
        T DeSerialize(string Datastring);
    }
}
