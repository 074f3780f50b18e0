/*
 * Wraps a running BelviLix COM object in a process-wide singleton and exposes each of its calls as
 * a .NET method. Every public call takes the shared static lock and checks that the COM object was
 * obtained. It then makes the COM call and turns any nonzero status into an
 * InvalidOperationException that carries the code and the object's last error text. GetInstance
 * probes the cached wrapper with GetVersion and rebuilds it when the probe fails, so a wrapper
 * whose COM object stopped answering is replaced on the next request. The utility classes build
 * XML request strings and pass them through this wrapper.
 */
using System;
using System.Runtime.InteropServices;
using TorviLixNet;
using System.Diagnostics;

namespace Welvidor.PluginService
{
    public class MagiCom
    {
        /// <summary>
        /// Cached wrapper. GetInstance sets it to null when the version probe fails, so a new one
        /// is built straight after.
        /// </summary>
        private static MagiCom Instance = null;
        /// <summary>
        /// One static lock is shared by GetInstance and every COM call, so calls from different
        /// threads reach the COM object one at a time. Monitor locks are reentrant, which lets
        /// GetInstance call GetVersion while it already holds this lock.
        /// </summary>
        private static Object lockobject = new Object();

        /// <summary>
        /// Assigned only in the constructor. It is null when GetActiveObject failed, and
        /// CheckLoaded turns that into an exception.
        /// </summary>
        private MagiComSrv.BelviLix mc;
        private static readonly String ERR_MACICAD_NOT_LOADED = "BelviLix is not loaded";

        /// <summary>
        /// Controls success-path tracing in Log. Failures are traced by ThrowAndLog whatever this
        /// flag is.
        /// </summary>
        private static Boolean LogEverything = false;

        /// <summary>
        /// Private, so wrappers come only from GetInstance. Any failure of GetActiveObject is
        /// swallowed here and leaves mc null.
        /// </summary>
        private MagiCom()
        {
            try
            {
                mc = Marshal.GetActiveObject("MagiComSrv.BelviLix") as MagiComSrv.BelviLix;
            }
            catch
            {
                mc = null;
            }
            // Raises "(-1) BelviLix is not loaded" at once when mc is null. The exception leaves
            // GetInstance and Instance stays unassigned.
            CheckLoaded();
        }

        /// <summary>
        /// Returns the shared wrapper and creates it on first use. For an existing wrapper,
        /// GetVersion acts as a liveness probe: it throws when the version is 0 and on any COM
        /// failure, so in practice the catch clears Instance.
        /// </summary>
        public static MagiCom GetInstance()
        {
            Boolean isObjectInvalid = false;
            if (Instance == null)
            {
                lock (lockobject)
                {
                    Instance = new MagiCom();
                }
            }
            else
            {
                lock (lockobject)
                {
                    try
                    {
                        if (Instance.GetVersion() == 0) // detect that BelviLix unloaded
                        {
                            Instance = null;
                            isObjectInvalid = true;
                        }
                    }
                    catch (System.Exception)
                    {
                        Instance = null;
                        isObjectInvalid = true;
                    }
                }
            }

            if (isObjectInvalid)
            {
                // Recursion goes one level deep. Instance was just set to null, so the nested call
                // builds a new wrapper or throws.
                Instance = GetInstance();
            }

            return Instance;
        }

        #region MagiComSrv functions

        /// <summary>
        /// mc is assigned only in the constructor, so the answer is fixed for the life of this
        /// wrapper.
        /// </summary>
        public Boolean IsLoaded()
        {
            lock (lockobject)
            {
                return mc != null;
            }
        }

        public String GetLastError()
        {
            lock (lockobject)
            {
                CheckLoaded();
                return mc.getLastError();
            }
        }

        /// <summary>
        /// A version of 0 is treated as failure and thrown with the COM last error, so a normal
        /// return is always nonzero. GetInstance relies on this.
        /// </summary>
        public Int32 GetVersion()
        {
            lock (lockobject)
            {
                CheckLoaded();
                Int32 version = mc.getVersion();
                if (version == 0) ThrowAndLog(version, mc.getLastError());
                else Log(String.Format("GetVersion returning {0}.", version));
                return version;
            }
        }

        /// <summary>
        /// The wrappers below share one pattern: a COM status of 0 means success, and any other
        /// code is raised through ThrowAndLog with getLastError. Returned or out values are only
        /// meaningful when no exception was thrown.
        /// </summary>
        public String GetPartAtt(String PartHandle, String AttName)
        {
            lock (lockobject)
            {
                CheckLoaded();
                String AttrValue = "";
                int err = mc.getPartAtt(PartHandle, AttName, out AttrValue);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("GetPartAtt returning {0}.", AttrValue));
                return AttrValue;
            }
        }

        public void SetPartAtt(String PartHandle, String AttName, String AttrValue)
        {
            lock (lockobject)
            {
                CheckLoaded();
                int err = mc.setPartAtt(PartHandle, AttName, AttrValue);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("SetPartAtt set value: {0}.", AttrValue));
            }
        }

        public void GetPartAttPoint(String PartHandle, String AttName,
          out Double x, out Double y, out Double z)
        {
            lock (lockobject)
            {
                CheckLoaded();
                x = 0.0;
                y = 0.0;
                z = 0.0;
                int err = mc.getPartAttPoint(PartHandle, AttName, out x, out y, out z);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("GetPartAttPoint retuning {0},{1},{2}.", x, y, z));
            }
        }

        public void SetPartAttPoint(String PartHandle, String AttName,
          Double x, Double y, Double z)
        {
            lock (lockobject)
            {
                CheckLoaded();
                int err = mc.setPartAttPoint(PartHandle, AttName, x, y, z);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("SetPartAttPoint set {0},{1},{2}.", x, y, z));
            }
        }

        public Double GetPartAttDouble(String PartHandle, String AttName)
        {
            lock (lockobject)
            {
                CheckLoaded();
                Double AttrValue = 0.0;
                int err = mc.getPartAttDouble(PartHandle, AttName, out AttrValue);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("GetPartAttDouble returning {0}.", AttrValue));
                return AttrValue;
            }
        }

        public void SetPartAttDouble(String PartHandle, String AttName, Double AttrValue)
        {
            lock (lockobject)
            {
                CheckLoaded();
                int err = mc.setPartAttDouble(PartHandle, AttName, AttrValue);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("GetPartAttDouble set {0}.", AttrValue));
            }
        }

        public String CreatePart(String XmlParams)
        {
            lock (lockobject)
            {
                CheckLoaded();
                String PartHandle = "";
                // PartHandle receives the new part's handle, which later attribute calls take as
                // their PartHandle argument.
                int err = mc.createPart(XmlParams, out PartHandle);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("CreatePart returning {0}.", PartHandle));
                return PartHandle;
            }
        }

        public String[] SelectPart(String XmlParams)
        {
            lock (lockobject)
            {
                CheckLoaded();
                String PartHandle = "";
                int err = mc.selectPart(XmlParams, out PartHandle);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("SelectPart returning {0}.", PartHandle));
                // The COM result is one space-separated string; for example, "1A3 1B0" becomes
                // ["1A3","1B0"]. An empty result gives a single empty element, not an empty array,
                // and doubled spaces give empty entries.
                return PartHandle.Split(' ');
            }
        }

        public String CreateConnectionStub(String XmlParams)
        {
            lock (lockobject)
            {
                CheckLoaded();
                String StubProperties = "";
                int err = mc.createConnectionStub(XmlParams, out StubProperties);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("CreateConnectionStub returning {0}.", StubProperties));
                return StubProperties;
            }
        }

        /// <summary>
        /// Works on the binary variable numbered IVar. The project and parts utilities fill a
        /// variable through MagiComAttributeUtils, send XML whose binvar element names the same
        /// number, and then free it.
        /// </summary>
        public void SetBinVariableSize(int IVar, int SizeInBytes)
        {
            lock (lockobject)
            {
                CheckLoaded();
                int err = mc.setBinVariableSize(IVar, SizeInBytes);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("SetBinVariableSize setting {0}.", IVar));
            }
        }

        public void SetBinVariableData(int IVar, int OffsetInBytes, String HexData)
        {
            lock (lockobject)
            {
                CheckLoaded();
                int err = mc.setBinVariableData(IVar, OffsetInBytes, HexData);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("SetBinVariableData setting {0}.", HexData));
            }
        }

        public void FreeBinVariable(int IVar)
        {
            lock (lockobject)
            {
                CheckLoaded();
                int err = mc.freeBinVariable(IVar);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("FreeBinVariable setting {0}.", IVar));
            }
        }

        /// <summary>
        /// Manages BelviLix global product data: add/modify/delete heating element product
        /// </summary>
        /// <param name="XmlParams"></param>
        public void ManageProductData(String XmlParams)
        {
            lock (lockobject)
            {
                CheckLoaded();
                int err = mc.manageProductData(XmlParams);
                if (err != 0) ThrowAndLog(err, mc.getLastError());
                else Log(String.Format("ManageProductData setting {0}.", XmlParams));
            }
        }

        public void ErasePart(String XmlParams)
        {
            lock (lockobject)
            {
                CheckLoaded();
                int nERRORCODE = mc.erasePart(XmlParams);
                if (nERRORCODE != 0)
                    ThrowAndLog(nERRORCODE, mc.getLastError());
                else
                    Log(String.Format("ErasePart ({0}).", XmlParams));
            }
        }

        public void MovePart(String XmlParams)
        {
            lock (lockobject)
            {
                CheckLoaded();
                int nERRORCODE = mc.movePart(XmlParams);
                if (nERRORCODE != 0)
                    ThrowAndLog(nERRORCODE, mc.getLastError());
                else
                    Log(String.Format("MovePart ({0}).", XmlParams));
            }
        }

        /// <summary>
        /// Manage calculation database
        /// </summary>
        /// <param name="XmlParams"></param>
        /// <returns></returns>
        public String ManageCalculationDatabase(String XmlParams)
        {
            lock (lockobject)
            {
                CheckLoaded();
                String rPartList = "";
                // rPartList is the COM out string and is returned as is. The log line records the
                // request XML, not this result.
                int nERRORCODE = mc.manageCalculationDatabase(XmlParams, out rPartList);
                if (nERRORCODE != 0)
                    ThrowAndLog(nERRORCODE, mc.getLastError());
                else
                    Log(String.Format("ManageCalculationDatabase ({0}).", XmlParams));
                return rPartList;
            }
        }

        public void SelectProduct(String XmlParams)
        {
            lock (lockobject)
            {
                CheckLoaded();
                int nERRORCODE = mc.selectProduct(XmlParams);
                if (nERRORCODE != 0)
                    ThrowAndLog(nERRORCODE, mc.getLastError());
                else
                    Log(String.Format("SelectProduct ({0}).", XmlParams));
            }
        }

        public void Calculate(String XmlParams)
        {
            lock (lockobject)
            {
                CheckLoaded();
                int nERRORCODE = mc.calculate(XmlParams);
                if (nERRORCODE != 0)
                    ThrowAndLog(nERRORCODE, mc.getLastError());
                else
                    Log(String.Format("Calculate ({0}).", XmlParams));
            }
        }

        #endregion

        // HELPERS

        private void CheckLoaded()
        {
            // Uses code -1 for the not-loaded case, so the message reads "(-1) BelviLix is not
            // loaded".
            if (!IsLoaded())
            {
                ThrowAndLog(-1, ERR_MACICAD_NOT_LOADED);
            }
        }

        /// <summary>
        /// Always throws. It traces "(code) message", so err 3 with msg "x" gives "(3) x", and then
        /// raises InvalidOperationException with that same text.
        /// </summary>
        private static void ThrowAndLog(int err, String msg)
        {
            String stringToLog = String.Format("({0}) {1}", err, msg);
            Trace.WriteLine(stringToLog);
            throw new InvalidOperationException(stringToLog);
        }

        /// <summary>
        /// Success messages reach Trace only when LogEverything is true.
        /// </summary>
        private static void Log(String msg)
        {
            if (LogEverything) Trace.WriteLine(msg);
        }
    }
}
