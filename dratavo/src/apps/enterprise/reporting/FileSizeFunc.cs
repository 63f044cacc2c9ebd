/*
 * Formats a byte count as a localized string in KB, MB or GB, either as plain text or with every
 * space turned into &nbsp; for HTML. Every long, ulong and decimal overload casts to double and
 * forwards to the matching double form, and the single-argument double forms supply 2 decimals, so
 * all real formatting happens in the three (double, int) methods. Those divide by 1024, 1024² or
 * 1024³, format with the "n" format string and the number format of the current CDPLang, and
 * append that language's unit text after one space. The best-fit and HTML variants are built on
 * top of those three.
 */
using System;
using dratavo.arch.lang;

namespace dratavo.apps.enterprise.reporting
{
	public class FileSizeFunc
	{
		/// <summary>
		/// Private so no instance can be made; every member is static.
		/// </summary>
		private FileSizeFunc()
		{
		}

		//---------------------------------------------------------------------
		// FileSizeToKB

		public static string FileSizeToKB( long fileSize )
		{ return FileSizeToKB( (double)fileSize ); }

		/// <summary>
		/// Above 2^53 the cast to double drops a few low bits, which is far below the 0.01 KB step
		/// shown at two decimals.
		/// </summary>
		public static string FileSizeToKB( ulong fileSize )
		{ return FileSizeToKB( (double)fileSize ); }

		/// <summary>
		/// Every decimal value lies inside the double range, so this cast cannot overflow; only
		/// digits beyond double precision are lost.
		/// </summary>
		public static string FileSizeToKB( decimal fileSize )
		{ return FileSizeToKB( (double)fileSize ); }

		/// <summary>
		/// Default precision is 2 decimals: 1536 bytes gives 1536 / 1024 = 1.5, shown as "1.50"
		/// plus the language's KB text under a format using '.' as decimal separator.
		/// </summary>
		public static string FileSizeToKB( double fileSize )
		{ return FileSizeToKB( fileSize, 2 ); }

		public static string FileSizeToKB( long fileSize, int decimals )
		{ return FileSizeToKB( (double)fileSize, decimals ); }

		public static string FileSizeToKB( ulong fileSize, int decimals )
		{ return FileSizeToKB( (double)fileSize, decimals ); }

		public static string FileSizeToKB( decimal fileSize, int decimals )
		{ return FileSizeToKB( (double)fileSize, decimals ); }

		public static string FileSizeToKB( double fileSize, int decimals )
		{
			// The language object is fetched on every call, so the separators and unit text follow
			// whatever GetCDPLang returns at that moment.
			CDPLang lang = CDPLang.GetCDPLang();
			// The "n" format rounds to the requested decimals and inserts group separators, e.g.
			// 1234567 bytes / 1024 = 1205.6318..., shown as "1,205.63" under a comma-grouping
			// format.
			return ( fileSize / 1024d ).ToString( "n" + decimals, lang.NumberFormatInfo ) + " " + lang.KB;
		}

		//---------------------------------------------------------------------
		// FileSizeToMB

		public static string FileSizeToMB( long fileSize )
		{ return FileSizeToMB( (double)fileSize ); }

		public static string FileSizeToMB( ulong fileSize )
		{ return FileSizeToMB( (double)fileSize ); }

		public static string FileSizeToMB( decimal fileSize )
		{ return FileSizeToMB( (double)fileSize ); }

		public static string FileSizeToMB( double fileSize )
		{ return FileSizeToMB( fileSize, 2 ); }

		public static string FileSizeToMB( long fileSize, int decimals )
		{ return FileSizeToMB( (double)fileSize, decimals ); }

		public static string FileSizeToMB( ulong fileSize, int decimals )
		{ return FileSizeToMB( (double)fileSize, decimals ); }

		public static string FileSizeToMB( decimal fileSize, int decimals )
		{ return FileSizeToMB( (double)fileSize, decimals ); }

		public static string FileSizeToMB( double fileSize, int decimals )
		{
			CDPLang lang = CDPLang.GetCDPLang();
			// 1048576 is 1024², so 5242880 bytes gives 5.00 before the MB text.
			return ( fileSize / 1048576d ).ToString( "n" + decimals, lang.NumberFormatInfo ) + " " + lang.MB;
		}

		//---------------------------------------------------------------------
		// FileSizeToGB

		public static string FileSizeToGB( long fileSize )
		{ return FileSizeToGB( (double)fileSize ); }

		public static string FileSizeToGB( ulong fileSize )
		{ return FileSizeToGB( (double)fileSize ); }

		public static string FileSizeToGB( decimal fileSize )
		{ return FileSizeToGB( (double)fileSize ); }

		public static string FileSizeToGB( double fileSize )
		{ return FileSizeToGB( fileSize, 2 ); }

		public static string FileSizeToGB( long fileSize, int decimals )
		{ return FileSizeToGB( (double)fileSize, decimals ); }

		public static string FileSizeToGB( ulong fileSize, int decimals )
		{ return FileSizeToGB( (double)fileSize, decimals ); }

		public static string FileSizeToGB( decimal fileSize, int decimals )
		{ return FileSizeToGB( (double)fileSize, decimals ); }

		public static string FileSizeToGB( double fileSize, int decimals )
		{
			CDPLang lang = CDPLang.GetCDPLang();
			// 1073741824 is 1024³, so 3221225472 bytes gives 3.00 before the GB text.
			return ( fileSize / 1073741824d ).ToString( "n" + decimals, lang.NumberFormatInfo ) + " " + lang.GB;
		}

		//---------------------------------------------------------------------
		// FileSizeToBestFit

		public static string FileSizeToBestFit( long fileSize )
		{ return FileSizeToBestFit( (double)fileSize ); }

		public static string FileSizeToBestFit( ulong fileSize )
		{ return FileSizeToBestFit( (double)fileSize ); }

		public static string FileSizeToBestFit( decimal fileSize )
		{ return FileSizeToBestFit( (double)fileSize ); }

		/// <summary>
		/// Strict greater-than comparisons pick the unit: exactly 1073741824 bytes shows as
		/// 1,024.00 MB, exactly 1048576 as 1,024.00 KB, and anything up to that, including zero and
		/// negative sizes, stays in KB, e.g. 500 bytes gives 0.49. All three branches use the
		/// 2-decimal default.
		/// </summary>
		public static string FileSizeToBestFit( double fileSize )
		{
			if( fileSize > 1073741824 ) { return FileSizeToGB( fileSize ); }
			if( fileSize > 1048576 ) { return FileSizeToMB( fileSize ); }
			return FileSizeToKB(fileSize);
		}

		//---------------------------------------------------------------------
		// FileSizeToKBHtml

		public static string FileSizeToKBHtml( long fileSize )
		{ return FileSizeToKBHtml( (double)fileSize ); }

		public static string FileSizeToKBHtml( ulong fileSize )
		{ return FileSizeToKBHtml( (double)fileSize ); }

		public static string FileSizeToKBHtml( decimal fileSize )
		{ return FileSizeToKBHtml( (double)fileSize ); }

		public static string FileSizeToKBHtml( double fileSize )
		{
			// Replacing spaces with &nbsp; keeps the number and unit on one line in a table cell;
			// this also replaces any space the language puts in the group separator.
			return FileSizeToKB( fileSize ).Replace( " ", "&nbsp;" );
		}

		//---------------------------------------------------------------------
		// FileSizeToMBHtml

		public static string FileSizeToMBHtml( ulong fileSize )
		{ return FileSizeToMBHtml( (double)fileSize ); }

		public static string FileSizeToMBHtml( long fileSize )
		{ return FileSizeToMBHtml( (double)fileSize ); }

		public static string FileSizeToMBHtml( decimal fileSize )
		{ return FileSizeToMBHtml( (double)fileSize ); }

		public static string FileSizeToMBHtml( double fileSize )
		{
			// Same &nbsp; replacement as the KB form, applied to the MB text, so group separators
			// that are spaces are replaced too.
			return FileSizeToMB( fileSize ).Replace( " ", "&nbsp;" );
		}

		//---------------------------------------------------------------------
		// FileSizeToGBHtml

		public static string FileSizeToGBHtml( ulong fileSize )
		{ return FileSizeToGBHtml( (double)fileSize ); }

		public static string FileSizeToGBHtml( long fileSize )
		{ return FileSizeToGBHtml( (double)fileSize ); }

		public static string FileSizeToGBHtml( decimal fileSize )
		{ return FileSizeToGBHtml( (double)fileSize ); }

		public static string FileSizeToGBHtml( double fileSize )
		{
			return FileSizeToGB( fileSize ).Replace( " ", "&nbsp;" );
		}

		//---------------------------------------------------------------------
		// FileSizeToBestFitHtml

		public static string FileSizeToBestFitHtml( ulong fileSize )
		{ return FileSizeToBestFitHtml( (double)fileSize ); }

		public static string FileSizeToBestFitHtml( long fileSize )
		{ return FileSizeToBestFitHtml( (double)fileSize ); }

		public static string FileSizeToBestFitHtml( decimal fileSize )
		{ return FileSizeToBestFitHtml( (double)fileSize ); }

		public static string FileSizeToBestFitHtml( double fileSize )
		{
			// The unit is chosen on the raw number first; the replacement only touches the
			// finished text.
			return FileSizeToBestFit( fileSize ).Replace( " ", "&nbsp;" );
		}
	}
}
