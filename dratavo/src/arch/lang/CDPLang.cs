using System;
using System.Threading;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using dratavo.app.ui;

namespace dratavo.arch.lang
{
  /// <summary>
  /// Singleton that resolves the UI culture and looks up localized strings by ID.
  /// </summary>
  public class CDPLang
  {
    // Class Lock.
    private static object _classLock = typeof(CDPLang);

    // Only instance of CDPLang that will be created in this application domain.
    // Do not call constructor, use static GetCDPLang method.
    private static CDPLang _cdpLang = null;

    // ClientUI app lang info.
    private CultureInfo _cultureInfo = null;
    private NumberFormatInfo _numberFormatInfo = null;
    private ResourceManager _resourceManager = null;
    private bool _showLangStringIDs = false;
    private bool _showLangStringDiffs = false;
    private bool _exLoggedGetString = false;

    /// <summary>
    /// No one else can construct CDPLang.
    /// </summary>
    private CDPLang()
    {
    }

    /// <summary>
    /// Get singleton instance of CDPLang in this application domain.
    /// </summary>
    public static CDPLang GetCDPLang()
    {
      // Creation and setup run inside the lock, so two threads that ask at once get the same fully
      // set up instance.
      lock( _classLock )
      {
        if( _cdpLang == null )
        {
          _cdpLang = new CDPLang();

          _cdpLang._showLangStringIDs = ( Array.IndexOf( System.Environment.GetCommandLineArgs(), "/ShowLangStringIDs" ) >= 0 );
          _cdpLang._showLangStringDiffs = ( Array.IndexOf( System.Environment.GetCommandLineArgs(), "/ShowLangStringDiffs" ) >= 0 );

          try
          {
            string[] args = System.Environment.GetCommandLineArgs();
            foreach( string szArg in args )
            {
              // The "/CultureInfo=" prefix is 13 characters, so a length of at least 15 means the
              // culture name has two or more characters. The first matching argument wins.
              if( szArg.Length >= 15 )
              {
                if( szArg.Substring(0,13) == "/CultureInfo=" )
                {
                  _cdpLang._cultureInfo = new CultureInfo( szArg.Substring( 13 ) );
                  break;
                }
              }
            }

            // The registry LangCode is used only when the command line gives no culture. An empty
            // value is skipped.
            if( _cdpLang._cultureInfo == null )
            {
              RegistryKey hkeyCDPClient = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PritaVio\CDPClient", false);
              if( hkeyCDPClient != null )
              {
                string langCode = hkeyCDPClient.GetValue( "LangCode", string.Empty ).ToString();
                if( langCode != string.Empty )
                {
                  _cdpLang._cultureInfo = new CultureInfo( langCode );
                }
              }
            }
          }
          catch( Exception ex )
          {
            AppMonitor.getInstance().logException( ex );
          }

          // After this point _cultureInfo is never null.
          if( _cdpLang._cultureInfo == null )
          {
            _cdpLang._cultureInfo = Thread.CurrentThread.CurrentUICulture;
          }

          // If the resource manager cannot be created it stays null, and GetString then always
          // returns the default strings.
          try
          {
            // "Strings" is embedded resource so that we don't have to package
            // the localized resource assemblies with our primary assemblies.
            _cdpLang._resourceManager = new ResourceManager( "Dratavo.Client.Strings", Assembly.GetEntryAssembly() );
          }
          catch
          {
          }
        }
        return _cdpLang;
      }
    }

    /// <summary>
    /// Public accessor for UI culture info.
    /// </summary>
    public CultureInfo CultureInfo
    {
      get
      {
        return _cultureInfo;
      }
    }

    /// <summary>
    /// Public accessor for UI number format info.
    /// </summary>
    public NumberFormatInfo NumberFormatInfo
    {
      get
      {
        if( _numberFormatInfo == null )
        {
          // Neutral cultures get invariant-culture number formatting (LCID 127) instead of their
          // own. The result is cached on first use.
          if( CultureInfo.IsNeutralCulture )
          {
            // For languages that we don't localize (Italian, etc.) the number format info from OS is always incorrect.
            // This resets our format info to the invariant culture.  In this manner,
            // we can accomodate languages that we don't support, because they will not have their own custom number formats
            // defined in the resx for the Client dll (which overrides the OS settings).
            CultureInfo fakeCI = new CultureInfo( 127 );
            _numberFormatInfo = fakeCI.NumberFormat;
          }
          else
          {
            _numberFormatInfo = CultureInfo.NumberFormat;
          }
        }
        return _numberFormatInfo;
      }
    }

    /// <summary>
    /// Returns language sensitive string, based upon culture info.
    /// StringID should be 4 char+numeric ID from resx file (T9999) and
    /// defaultString should be an english string that
    /// hardcoded into the source (in case we failed to find the T9999 string).
    /// </summary>
    public string GetString( string stringId, string defaultString )
    {     
      // Allows writer to view stringIDs.
      string resultString = string.Empty;
      // With /ShowLangStringIDs every result is prefixed with "ID:", for example
      // "T1043:Appliance".
      if( _showLangStringIDs )
      {
        resultString = stringId + ":";
      }

      if( _cultureInfo == null || _resourceManager == null )
      {
        resultString += defaultString;
      }
      else
      {
        try
        {
          // If stringId is valid, reads it properly from resx.   Null isn't a valid result.
          string localizedString = _resourceManager.GetString( stringId, _cultureInfo );
          // A missing resource returns null rather than throwing, so this falls back to the
          // default string.
          resultString += ( localizedString != null ) ? localizedString : defaultString;
        }
        catch( Exception ex )
        {
          // Often default string will be hardcoded in English because there is no T9999 value in a translated resx,
          // which it is not an exception.  However, if no T9999 string gets found the only string on the GUI is
          // whatever was default string, which would always bad if source wasn't updated to include a T9999 NameIDStr.
          resultString += defaultString;

          // DEBUG: allow developer to see when using this method that the string is not found in the resx.
          if( !_exLoggedGetString )
          {
            AppMonitor.getInstance().logException( ex );
            _exLoggedGetString = true;
          }
        }

        // (dev feature) DEBUG:
        // Allows developers to see diff between english resx string and what is hardcoded.
        if( _showLangStringDiffs )
        {
          // Development check for English only. A message box appears for each string whose resx
          // text differs from the hardcoded default.
          if( _cultureInfo.TwoLetterISOLanguageName == "en" )
          {
            if( _resourceManager.GetString( stringId, _cultureInfo ) != defaultString )
            {
              MessageBox.Show( stringId + "\n\n" + defaultString + "\n" + _resourceManager.GetString( stringId, _cultureInfo ) );
            }
          }
        }
      }

      return resultString;
    }

    /// <summary>
    /// Gets Copyright string based upon CDPLang current culture.
    /// </summary>
    public string Copyright
    {
      get
      {
        return GetString( "T1007", "© 2006, PritaVio, Inc. All Rights Reserved." );
      }
    }

    /// <summary>
    /// Gets "KB" string based upon CDPLang current culture.
    /// </summary>
    public string KB
    {
      get
      {
        return GetString( "T1273", "KB" );
      }
    }

    /// <summary>
    /// Gets "MB" string based upon CDPLang current culture.
    /// </summary>
    public string MB
    {
      get
      {
        return GetString( "T1274", "MB" );
      }
    }

    /// <summary>
    /// Gets "GB" string based upon CDPLang current culture.
    /// </summary>
    public string GB
    {
      get
      {
        return GetString( "T1275", "GB" );
      }
    }

    // Convert booleans from api response into nice user visible strings.
    public string BoolToString( bool boolValue )
    {
      // Default.
      return BoolToString( boolValue, false );
    }

    // Convert booleans from api response into nice user visible strings.
    public string BoolToString( bool boolValue, bool lowercase )
    {
      // This looks up the singleton again instead of using this instance. Both refer to the same
      // object.
      string boolString = string.Empty;
      CDPLang cdpLang = CDPLang.GetCDPLang();

      if( boolValue == true )
      {
        // "T1622" = "True"
        boolString = cdpLang.GetString( "T1622", "True" );
      }
      else
      {
        // "T1623" = "False"
        boolString = cdpLang.GetString( "T1623", "False" );
      }

      if( lowercase )
      {
        // ToLower uses the current thread culture, not the CDPLang culture.
        boolString = boolString.ToLower();
      }

      return boolString;
    }
  }
}
