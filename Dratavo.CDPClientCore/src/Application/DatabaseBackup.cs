/*
 * Calls into the native library to test database credentials for an instance or to list its
 * catalogs. Each call passes a trusted flag of 1 or 0 together with the user name and password. A
 * non-zero native error record is turned into a DratavoException.
 */
namespace Dratavo.CDPClientCore.Application {

using System;

public sealed class DatabaseBackup {

	public static bool TryDbAuthentication(String _appId, ObjectName _instance, AuthenticationInfo _authentication) {

		IntPtr exRec = IntPtr.Zero; // native error record

		int tf = LibraryWrap.TryDbAuthenticationW_(_appId, _instance.Id,
			(byte) ((_authentication.Type == AuthenticationType.Trusted)? 1 : 0),
			_authentication.UserName, _authentication.Password, ref exRec);

		if (exRec != IntPtr.Zero) throw DratavoException.Read(exRec);

		return (tf != 0);
	}

	public static ObjectName[] GetCatalogNames(String _appId, ObjectName _instance, AuthenticationInfo _authentication) {

		IntPtr exRec = IntPtr.Zero; // native error record

		IntPtr ptr = LibraryWrap.GetCatalogsW_(_appId, _instance.Id,
			(byte) ((_authentication.Type == AuthenticationType.Trusted)? 1 : 0),
			_authentication.UserName, _authentication.Password, ref exRec);

		if (exRec != IntPtr.Zero) throw DratavoException.Read(exRec);

		// ObjectName.ReadList reads the returned buffer and then frees it; a zero pointer gives an
		// empty array.
		return ObjectName.ReadList(ptr);
	}

}

} // namespace
