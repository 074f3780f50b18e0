/*
 * Makes sure the process-wide QpdSrv server is initialized once, under a static lock, with the
 * same folder passed as both path arguments. Right after the first successful init, if the server
 * has not recorded a content index check, it deletes and rebuilds the listed index entries and
 * then sets the checked flag. The return value tells whether the server is ready. An exception
 * during the index update is logged and turned into false.
 */
using log4net;
using TorviLix;
using System;

namespace Welvidor.PluginService
{
	internal class QdpServerInitializer
	{
		#region Public static methods

		/// <summary>
		/// Returns true at once when the server is already initialized, without checking the index
		/// again.
		/// </summary>
		public static bool Initialize(string DatabaseDirectoryPath)
		{
			lock (thisLock)
			{
				bool initialized = QpdSrv.isInitialized();
				if (initialized == false)
				{
					initialized = QpdSrv.init(DatabaseDirectoryPath, DatabaseDirectoryPath, "");

					// If the pre-initialization process was completed, then check the need to update the spatial data.
					if (initialized == true)
					{
						if (QpdSrv.isContentIndexUpdateChecked() == false)
						{
							try
							{
								UpdateIndexIfNeeded();
							}
							catch (Exception ex)
							{
								Log.Error("Index update raised an exception.", ex);
								// The exception is not rethrown, so the caller only sees false.
								initialized = false;
							}
						}
					}
				}

				return initialized;
			}
		}

		#endregion Public static methods

		#region Private static methods

		/**
	* @brief  Create the spatial data updates.
	* @param  void
	* @return true:     Updating was performed.
	*         false:    Updating was not performed, because cannot find an invalid data.
	*/

		private static bool UpdateIndexIfNeeded()
		{
			// Applies deletions before updates. The checked flag is set whenever the check call
			// succeeds, even when both lists are empty, so later initializations skip the check.
			// Initialize ignores the returned value.
			string[] updatedIds = new string[0];
			string[] deletedIds = new string[0];

			if (QpdSrv.checkContentIndexUpdate(ref updatedIds, ref deletedIds))
			{
				// Delete an invalid data.
				if (updatedIds.Length != 0 || deletedIds.Length != 0)
				{
					foreach (string delId in deletedIds)
					{
						QpdSrv.deleteContentIndexOf(delId);
					}

					// Re-create the spatial data.
					foreach (var updateId in updatedIds)
					{
						QpdSrv.updateContentIndexOf(updateId);
					}
				}

				// Write content creation date to the flag file.
				QpdSrv.setContentIndexUpdateCheckedFlag();

				return true;
			}
			return false;
		}

		#endregion Private static methods

		private static readonly object thisLock = new object();

		private static readonly ILog Log = LogManager.GetLogger(typeof(QdpServerInitializer));
	}
}
