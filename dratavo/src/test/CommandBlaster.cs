/*
 * Test helper that adds 100 policies to the server over one connection. It reports progress
 * through static fields guarded by mLock. initData resets that shared state, and run then does the
 * work. The getters read the same fields under the lock, so another thread can poll the count, the
 * completion flag and any exception text while run is working.
 */
using System;
using System.Data.SqlClient;

using Dratavo.CDPClientCore;

using dratavo.app.connection;
using dratavo.app.connection.manager;


namespace dratavo.test
{
	/// <summary>
	/// This class will run a thread to make many commands against the server.
	/// </summary>
	public class CommandBlaster
	{

		private static int				mPolicyCount	= 0;
		private static bool				mCompleteState  = false;
		private static String			mException = "";
		public  static Object			mLock = new object(); 


		public CommandBlaster()
		{
		}


		/// <summary>
		/// Call before each run, because the fields are static and would otherwise keep values from
		/// an earlier run.
		/// </summary>
		public static void initData()
		{
			mException = "";
			mCompleteState = false;
			mPolicyCount = 0;
		}


		public static void run()
		{
			try
			{
				DratavoClientConnection aConn = DratavoConnectionManager.OpenConnection();

				for ( int aInd=0; aInd < 100; aInd++ )
				{
					Policy aPolicy = new Policy();
					// Policy names are the loop index, "0" through "99".
					aPolicy.Name = Convert.ToString( aInd );
					aPolicy.RemoteAccessEnabled = true;
					aPolicy.RemoteShareEnabled = true;
					aPolicy.OffsiteStorageEnabled = true;
					aPolicy.LocalQuota = Convert.ToUInt64( 80 );
					aPolicy.OffsiteQuota = Convert.ToUInt64( 5 );
					aPolicy.RevisionLimit = Convert.ToInt32( 25 );
					aPolicy.BackupExclusionFilter = "exe;txt";
					aPolicy.LocalManagementEnabled = true;
					aConn.AddPolicy( aPolicy, false, null );

					// Indicate success. Test will check the counter.
					lock ( mLock )
					{
						// Incremented only after AddPolicy returns, so a throw on the 43rd call
						// leaves the count at 42.
						mPolicyCount ++;
					}
				}

				DratavoConnectionManager.CloseConnection( aConn );
			}
			catch (Exception e)
			{
				lock ( mLock )
				{
					mException = e.ToString();
				}
			}

			// Set on both the success path and the exception path, so a poller that sees true
			// knows the count and the exception text are final.
			lock ( mLock )
			{
				mCompleteState = true;
			}
		}

		public static String getException()
		{
			lock ( mLock )
			{
				return mException;
			}
		}

		public static bool getCompleteState()
		{
			bool aCompleteState = false;
			lock ( mLock )
			{
				aCompleteState = mCompleteState;
			}
			return aCompleteState;
		}

		public static int getPolicyCount()
		{
			int aPolicyCount = 0;
			lock ( mLock )
			{
				aPolicyCount = mPolicyCount;
			}
			return aPolicyCount;
		}

	}
}
