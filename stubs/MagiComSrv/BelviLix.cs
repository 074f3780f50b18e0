/* Stand-in for the BelviLix host's COM interface MagiComSrv.BelviLix (the interface alone).
 * The host registers its object in the running-object table and MagiCom takes it from there
 * (Marshal.GetActiveObject("MagiComSrv.BelviLix")), so nothing here implements it; without the host
 * MagiCom finds no object and reports BelviLix as not loaded. Only the members MagiCom calls.
 * Every call but getLastError and getVersion returns 0 on success, else an error code whose text
 * getLastError gives; getVersion returns 0 once BelviLix is unloaded.
 */
namespace MagiComSrv
{
    public interface BelviLix
    {
        string getLastError();
        int getVersion();

        int getPartAtt(string PartHandle, string AttName, out string AttrValue);
        int setPartAtt(string PartHandle, string AttName, string AttrValue);
        int getPartAttPoint(string PartHandle, string AttName, out double x, out double y, out double z);
        int setPartAttPoint(string PartHandle, string AttName, double x, double y, double z);
        int getPartAttDouble(string PartHandle, string AttName, out double AttrValue);
        int setPartAttDouble(string PartHandle, string AttName, double AttrValue);

        int createPart(string XmlParams, out string PartHandle);
        int selectPart(string XmlParams, out string PartHandles);
        int createConnectionStub(string XmlParams, out string StubProperties);
        int erasePart(string XmlParams);
        int movePart(string XmlParams);

        int setBinVariableSize(int IVar, int SizeInBytes);
        int setBinVariableData(int IVar, int OffsetInBytes, string HexData);
        int freeBinVariable(int IVar);

        int manageProductData(string XmlParams);
        int manageCalculationDatabase(string XmlParams, out string PartList);
        int selectProduct(string XmlParams);
        int calculate(string XmlParams);
    }
}
