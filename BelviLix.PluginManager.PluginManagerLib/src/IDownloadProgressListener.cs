namespace BelviLix.PluginManager.PluginManagerLib
{
    public interface IDownloadProgressListener
    {
        /**
            Event fires every time scheduled by downloader to signal about download progress
        @param downloaded - amount of bytes currently downloaded
        */
        void CurrentProgressStatus(long downloaded);
    }
}
