/*
 * Declares the character set and data type identifiers of the Qbase namespace as int-backed enums
 * with explicit values.
 */
namespace Qbase
{
    public enum qbCharsetId
    {
        cs_byddq = -1,
        cs_ansi = 0x0,
        cs_utf8 = 0x1,
        cs_greek = 0x2,
        cs_turkish = 0x3,
        cs_hebrew = 0x4,
        cs_arabic = 0x5,
        cs_baltic = 0x6,
        cs_easteu = 0x7,
        cs_russian = 0x8,
        cs_current = 0x9,
    };

	public enum qbDatatypeId
	{	// Data types supports by qbase engine. 
		ty_unknown		= 0x0,
		/// <summary>
		/// Type ids are not contiguous: 0xD5, 0xDA and 0xDB have no member.
		/// </summary>
		ty_string			= 0xC8,
		ty_byte			= 0xD2,
		ty_short		= 0xD3,
		ty_long			= 0xD4,
		ty_date			= 0xD6,
		ty_float		= 0xD7,
		ty_double		= 0xD8,
        ty_point        = 0xD9,
        ty_binary       = 0xDC,
	};        
}
