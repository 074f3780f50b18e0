/*
 * Assigns numeric ids to measurement units, grouped by physical quantity so that each quantity
 * mostly occupies its own block of ten, such as 11 to 14 for lengths and 41 to 49 for pressures.
 * Declaration order does not follow numeric order, so the ids, not positions, identify a unit.
 */
namespace TorviLix
{                
    public enum unitId
    {
        // Internal unit id constants.

        unit_none = 0,
        unit_default = 1,

        // length
        unit_dim_mm = 11,    
        unit_dim_m = 12,
        unit_dim_in = 13,
        unit_dim_ft = 14,    

        /// <summary>
        /// unit_percent shares the low block with unit_none and unit_default rather than having a
        /// block of its own.
        /// </summary>
        unit_percent = 5,

        // airflow/liquidflow
        unit_qv_m3s = 22,
        unit_qv_ls = 21,
        unit_qv_m3h = 23,
        unit_qv_cfm = 24,
        unit_qv_cfs = 25,
        unit_qv_lmin = 26, 
        unit_qv_lh = 27,

        // velocity
        unit_v_ms = 31,    	        
        unit_v_fpm = 32,    	        
        unit_v_fps = 33,    	        
        unit_v_ipm = 34,    	        
        unit_v_ips = 35,    	        
        unit_v_mm_min = 36,    	           

        // pressure
        unit_dp_pa = 41, 
        unit_dp_kpa = 42,
        unit_dp_bar = 43, 
        unit_dp_mbar = 44,
        unit_dp_psi = 45,  
        unit_dp_inH2O = 46,   
        unit_dp_inHg = 47,                   
        unit_dp_revit = 48,
        unit_dp_Mpa = 49,

        // power
        unit_power_W = 51,
        unit_power_kW = 52,
        unit_power_btuh = 53,
        unit_power_revit = 54,
        
        // sound
        unit_lw_db = 61,  
        unit_lp_dbA_10sab = 62,

        // heat loss coefficient
        unit_heat_trans_coeff_W_m2K = 161,   
        unit_heatLossPerL_W_mK = 165,

        // gas
        unit_humidity_ratio_g_kg  = 171,
        unit_humidity_ratio_kg_kg  = 172, 
        unit_temp_time_C_h = 181,      

        // density
        unit_density_kg_m3 = 191,
        /// <summary>
        /// unit_viscosity_kg_ms_e6 at 211 follows density under the same heading but in its own
        /// block.
        /// </summary>
        unit_viscosity_kg_ms_e6 = 211,
        
        // dpPerLength
        unit_dpPerL_pa_m = 221,
        unit_dpPerL_kpa_m = 222, 

        // current
        unit_current_A = 152,
        /// <summary>
        /// Current ids rise with magnitude, mA 151, A 152, kA 153, while voltage puts kV at 142
        /// before mV at 143.
        /// </summary>
        unit_current_mA = 151,
        unit_current_kA = 153,
        unit_voltage_V = 141,
        unit_voltage_mV = 143, 
        unit_voltage_kV = 142,   
        unit_massflow_kg_s = 131,
        unit_massflow_kg_h = 132, 
        unit_massflow_lb_h  = 133,

        // mass
        unit_mass_kg = 122, 
        unit_mass_g = 121, 
        unit_mass_lb = 123,

        // enthalpy
        unit_enthalpy_J_kg = 111,
        unit_enthalpy_kJ_kg = 112,
        unit_enthalpy_btu_lbm  = 113,
        
        // temp
        unit_T_C = 101,
        unit_T_K = 102,
        unit_T_F = 103,
        /// <summary>
        /// Temperature differences have their own ids 91 to 93, one block below absolute
        /// temperatures 101 to 103, so a Celsius difference and a Celsius reading are distinct
        /// units.
        /// </summary>
        unit_dT_C = 91,
        unit_dT_K = 92,
        unit_dT_F = 93,

        // volume
        unit_vol_mm3 = 81,     
        unit_vol_m3 = 82,
        unit_vol_in3 = 83,
        unit_vol_ft3 = 84,
        unit_vol_dm3 = 85,

        // area
        unit_area_mm2 = 71,
        unit_area_m2 = 72,
        unit_area_in2 = 73,
        unit_area_ft2 = 74, 

        // time
        unit_time_ms = 230,
        unit_time_s = 231,    
        unit_time_min = 232,   
        unit_time_h = 233,

        // apparentpower  
        unit_aprntpower_VA = 241,
        unit_aprntpower_kVA = 242,

        /// <summary>
        /// unit_others_m2K_kW stands alone at 301, apart from every other block.
        /// </summary>
        unit_others_m2K_kW = 301,
        
    };               
}
