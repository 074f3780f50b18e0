/*
 * Registers product data in the open BelviLix project through ManageProductData requests with
 * Function Add. Devices carry a QPD source, class, user code and product keys plus an optional
 * symbol; duct or pipe series carry a class and a series ID. Each private worker loads the
 * supplied streams into numbered binary variables, writes XML whose binvar elements refer to those
 * numbers, sends it, and then frees the variables. The public overloads choose a file path or a
 * stream as the QPD source and whether a symbol is sent, passing null for the rest. Load failures
 * surface as ArgumentException and free failures as Exception, each carrying only the inner
 * message text.
 */
using log4net;
using System;
using System.Text;
using System.IO;
using System.Xml;
using Welvidor;
using Welvidor.GlobalEntities;

namespace Welvidor.PluginService
{
    public static class MagiComProjectUtils
    {
        /// <summary>
        /// log4net logger for binary variable failures, which are also rethrown to the caller.
        /// </summary>
        private static ILog Log = LogManager.GetLogger(typeof(MagiComProjectUtils));

        public static void DisableBelviLixProjectFileAccessChecks()
        {
            // Writes 1 to /dwg/flag/noPrjFileAccessCheck with an empty part handle, the same form
            // these utilities use for other /dwg and /Project attributes.
            MagiComAttributeUtils.SetPartAtt<int>("", "/dwg/flag/noPrjFileAccessCheck", 1);
        }

        /// <summary>
        /// Add device to BelviLix project and switch to new device
        /// </summary>
        /// <param name="qbase_file_path"></param>
        /// <param name="qbase_stream"></param>
        /// <param name="class_name">hZoneValveType, dSupplyType, dExtractType, dOutdoorType, dExhaustType, hStopValveType, dSilencerType</param>
        /// <param name="family_id"></param>
        /// <param name="product_id"></param>
        /// <param name="symbol_gm_model_stream">null if there is no symbol for the device</param>
        /// <param name="symbol_length"></param>
        /// <param name="symbol_scaling_method">"Nonuniform"</param>
        private static void AddDeviceToBelviLixProject(string qbase_file_path, Stream qbase_stream, 
            string class_name, string user_code, string family_id, string product_id,
            Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method)
        {
            // The QPD stream always uses bin variable 0 and the symbol uses 1, so both can be
            // loaded at once without overwriting each other.
            int qb_bin_idx = 0;
             
            if (qbase_stream != null)
            {
                try
                {
                    MagiComAttributeUtils.BinVariableSetData(qb_bin_idx, qbase_stream);
                }
                catch (Exception err)
                {
                    Log.Error("Can't set qbase_stream data to binary variable.", err);
                    // Only the inner message text is kept; the inner exception is logged but not
                    // attached.
                    throw new ArgumentException("Can't set qbase_stream data to binary variable " + err.Message);
                }
            }

			const int BIN_IDX_SYMBOL = 1;
			if (symbol_gm_model_stream != null)
			{
				try 
				{
					MagiComAttributeUtils.BinVariableSetData(BIN_IDX_SYMBOL, symbol_gm_model_stream);
				}
				catch (Exception err)
				{
					Log.Error("Can't set symbol_gm_model_stream data to binary variable.", err);
					throw new ArgumentException("Can't set symbol_gm_model_stream data to binary variable " + err.Message);
				}
			}

            //add new qpd
            StringBuilder strBuilder = new StringBuilder("");
            XmlWriter writer = System.Xml.XmlWriter.Create(strBuilder);
            writer.WriteStartElement("ManageProductData");

            writer.WriteStartElement("Function"); writer.WriteElementString("Name", "Add"); writer.WriteEndElement();
            // The QPD element is written when a non-empty path or a stream is given, and it may
            // carry both Filename and binvar. With neither, the request has no QPD element.
            if ((qbase_file_path != null && qbase_file_path.Length > 0) || qbase_stream != null)
            {
                writer.WriteStartElement("QPD");
                if (!string.IsNullOrEmpty(qbase_file_path)) writer.WriteElementString("Filename", qbase_file_path);
                if (qbase_stream != null) writer.WriteElementString("binvar", qb_bin_idx.ToString());
                writer.WriteEndElement();
            }
			
			writer.WriteStartElement("QPDClass"); writer.WriteElementString("Name", class_name); writer.WriteEndElement();
			writer.WriteElementString("Usercode", user_code);
            writer.WriteElementString("Productfamilykey", family_id);
            // Productkey is optional, while Usercode and Productfamilykey are always written.
            if (!string.IsNullOrEmpty(product_id)) writer.WriteElementString("Productkey", product_id);

            // Whether a symbol block is written depends on the stream alone. symbol_length is
            // written as given, and an empty scaling method becomes "Nonuniform".
            if (symbol_gm_model_stream != null)
            {
                writer.WriteStartElement("symbol");
                
                writer.WriteStartElement("Source");
                writer.WriteStartElement("gm_model");
                writer.WriteElementString("binvar", BIN_IDX_SYMBOL.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteElementString("Length", symbol_length.ToString());
                writer.WriteElementString("ScalingMethod", (string.IsNullOrEmpty(symbol_scaling_method)) ? "Nonuniform" : symbol_scaling_method);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();

            writer.Flush();
            writer.Close();

            // Runs while the bin variables are still loaded, because the request refers to them by
            // index.
            MagiCom.GetInstance().ManageProductData(strBuilder.ToString());

            // Variables are freed only after ManageProductData returns, the symbol first and then
            // the QPD stream. An exception from ManageProductData propagates before these frees
            // run.
            if (symbol_gm_model_stream != null)
            {
                try
                {
                    MagiComAttributeUtils.BinVariableFree(BIN_IDX_SYMBOL);
                }
                catch (Exception err)
                {
                    Log.Error("Can't free symbol_gm_model_stream binary variable.", err);
                    // A free failure is rethrown as a plain Exception, unlike the
                    // ArgumentException used when loading.
                    throw new Exception("Can't free symbol_gm_model_stream binary variable " + err.Message);
                }
            }

            if (qbase_stream != null)
            {
                try
                {
                    MagiComAttributeUtils.BinVariableFree(qb_bin_idx);
                }
                catch (Exception err)
                {
                    Log.Error("Can't free qbase_stream binary variable.", err);
                    throw new Exception("Can't free qbase_stream binary variable " + err.Message);
                }
            }
        }

        /// <param name="qbase_file_path"></param>
        /// <param name="class_name">hZoneValveType, dSupplyType, dExtractType, dOutdoorType, dExhaustType, hStopValveType, dSilencerType</param>
        public static void AddDeviceToBelviLixProject(string qbase_file_path, string class_name, string user_code, string family_id, string product_id)
        {
            // File path without a symbol: the stream and symbol arguments are null, so neither bin
            // variable is used.
            AddDeviceToBelviLixProject(qbase_file_path, null, class_name, user_code, family_id, product_id, null, 0, null);
		}

        /// <param name="qbase_stream"></param>
        /// <param name="class_name">hZoneValveType, dSupplyType, dExtractType, dOutdoorType, dExhaustType, hStopValveType, dSilencerType</param>
        public static void AddDeviceToBelviLixProject(Stream qbase_stream, string class_name, string user_code, string family_id, string product_id)
        {
            // Stream without a symbol: only bin variable 0 is loaded and freed.
            AddDeviceToBelviLixProject(null, qbase_stream, class_name, user_code, family_id, product_id, null, 0, null);
        }

        /// <param name="qbase_file_path"></param>
        /// <param name="class_name">hZoneValveType, dSupplyType, dExtractType, dOutdoorType, dExhaustType, hStopValveType, dSilencerType</param>
        public static void AddDeviceToBelviLixProject(string qbase_file_path, string class_name, string user_code, string family_id, string product_id, 
            Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method)
        {
            // File path with a symbol: only bin variable 1 is used.
            AddDeviceToBelviLixProject(qbase_file_path, null, class_name, user_code, family_id, product_id, symbol_gm_model_stream, symbol_length, symbol_scaling_method);
        }

        /// <param name="qbase_stream"></param>
        /// <param name="class_name">hZoneValveType, dSupplyType, dExtractType, dOutdoorType, dExhaustType, hStopValveType, dSilencerType</param>
        public static void AddDeviceToBelviLixProject(Stream qbase_stream, string class_name, string user_code, string family_id, string product_id,
            Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method)
        {
            // Stream with a symbol: bin variables 0 and 1 are both loaded.
            AddDeviceToBelviLixProject(null, qbase_stream, class_name, user_code, family_id, product_id, symbol_gm_model_stream, symbol_length, symbol_scaling_method);
        }

        /// <summary>
        /// Add duct or pipe serie to BelviLix project
        /// </summary>
        /// <param name="qbase_file_path"></param>
        /// <param name="qbase_stream"></param>
        /// <param name="class_name">DuctType, PipeType</param>
        /// <param name="serie_id"></param>
        private static void AddDuctPipeSerieToBelviLixProject(string qbase_file_path, Stream qbase_stream, string class_name, string serie_id)
        {
            // Same index-0 convention for the QPD stream as in the device worker.
            int qb_bin_idx = 0;

            if (qbase_stream != null)
            {
                try
                {
                    MagiComAttributeUtils.BinVariableSetData(qb_bin_idx, qbase_stream);
                }
                catch (Exception err)
                {
                    // Unlike the device worker, a load failure here is rethrown without being
                    // logged.
                    throw new ArgumentException("Can't set qbase_stream data to binary variable " + err.Message);
                }
            }

            //add new qpd
            StringBuilder strBuilder = new StringBuilder("");
            XmlWriter writer = System.Xml.XmlWriter.Create(strBuilder);
            writer.WriteStartElement("ManageProductData");

            writer.WriteStartElement("Function"); writer.WriteElementString("Name", "Add"); writer.WriteEndElement();
            // The QPD element follows the same rule as the device worker: it is written for a
            // non-empty path or a stream, possibly both.
            if ((qbase_file_path != null && qbase_file_path.Length > 0) || qbase_stream != null)
            {
                writer.WriteStartElement("QPD");
                if (!string.IsNullOrEmpty(qbase_file_path)) writer.WriteElementString("Filename", qbase_file_path);
                if (qbase_stream != null) writer.WriteElementString("binvar", qb_bin_idx.ToString());
                writer.WriteEndElement();
            }
			
			writer.WriteStartElement("QPDClass"); writer.WriteElementString("Name", class_name); writer.WriteEndElement();

			// A series request carries only the class and a Serie ID, with no user code, product
			// keys or symbol.
			writer.WriteStartElement("Serie"); writer.WriteElementString("ID", serie_id); writer.WriteEndElement();
            writer.WriteEndElement();

            writer.Flush();
            writer.Close();

            MagiCom.GetInstance().ManageProductData(strBuilder.ToString());

            // The QPD variable is freed only after ManageProductData has returned.
            if (qbase_stream != null)
            {
                try
                {
                    MagiComAttributeUtils.BinVariableFree(qb_bin_idx);
                }
                catch (Exception err)
                {
                    Log.Error("Can't free qbase_stream binary variable.", err);
                    throw new Exception("Can't free qbase_stream binary variable " + err.Message);
                }
            }
        }

        /// <param name="qbase_file_path"></param>
        /// <param name="class_name">DuctType, PipeType</param>
        public static void AddDuctPipeSerieToBelviLixProject(string qbase_file_path, string class_name, string serie_id)
        {
            // Forwards with the stream source set to null.
            AddDuctPipeSerieToBelviLixProject(qbase_file_path, null, class_name, serie_id);
        }

        /// <param name="qbase_stream"></param>
        /// <param name="class_name">DuctType, PipeType</param>
        public static void AddDuctPipeSerieToBelviLixProject(Stream qbase_stream, string class_name, string serie_id)
        {
            // Forwards with the file path source set to null.
            AddDuctPipeSerieToBelviLixProject(null, qbase_stream, class_name, serie_id);
        }
    }
}
