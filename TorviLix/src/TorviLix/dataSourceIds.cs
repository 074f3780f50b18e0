namespace TorviLix
{    
    public enum dataSourceIds
    {
        // ids in this list should be synchronized with server-side constant list (SourceId class).

        srcContentFolder = 0,
        DPID_MAIN = srcContentFolder,
        srcWebFolder = 1,
        srcUserDb = 2,
    };
}
