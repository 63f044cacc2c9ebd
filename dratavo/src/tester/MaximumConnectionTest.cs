/*
 * Opens a configured number of connections at once through GetCDPConnection, keeps them all open
 * for 60 seconds, and then returns each one through PutCDPConnection. InitializeTestParameter sets
 * ConnectionCount from the parameter table, and Run uses it, reporting start, progress for each
 * connection, and end through the task event delegate.
 */
using System;
using System.Collections;
using System.Threading;
using Dratavo.CDPClientCore;
namespace dratavo.tester
{
	[Serializable]
	public sealed class MaximumConnectionTest : TesterProcessBase
	{
		// test parameter
		public int ConnectionCount;

		// constructor
		public MaximumConnectionTest()
		{			
			mName = "Open Connection Test";
			mDescription = "Volume test for maximum number of open connections.";

			ConnectionCount = 0;
		}

		// clone
		public override object Clone()
		{
			return new MaximumConnectionTest();
		}

		public override string[] getParameterNames()
		{
			return new string[]{"ConnectionCount"};	
		}
		/// <summary>
		/// ConnectionCount is parsed as an integer, and a missing, non-numeric or non-positive
		/// value becomes 1. It is stored only when a non-empty description is also given; otherwise
		/// the count keeps its constructor value of 0 and Run does nothing.
		/// </summary>
		public override void InitializeTestParameter(string _description, Hashtable _parameters)
		{
			// read test parameter
			string szConnectionCount = (string)_parameters["ConnectionCount"];			

			// convert to numeric values
			int nConnectionCount = 0; try { nConnectionCount = int.Parse(szConnectionCount);} catch {nConnectionCount = 0;} if (nConnectionCount <= 0) nConnectionCount = 1;

			// update test description and test parameters
			if (_description != null && _description.Length > 0)
			{
				mDescription = _description;

				ConnectionCount = nConnectionCount;
			}
		}


		// entry point
		public override void Run()
		{			
			// validate test properties 
			if (ConnectionCount <= 0) return;
			
			// get connection objects			
			int i;

			DratavoConnection[] aDratavoConnection = new DratavoConnection[this.ConnectionCount];

			// start event
			OnTaskEvent onTaskEvent = new OnTaskEvent(RaiseOnTaskEvent);

			// The finally block releases every slot filled so far, so an early return after a
			// failed acquire, or an exception, still hands back the connections already opened.
			try
			{
				// fire OnStart Event
				onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnStart, MessageClass.Info, "");		

				// acquire connection and hold for 1 minutes
				for(i = 0; i < aDratavoConnection.Length; i++)
				{
					// acquire connection
					aDratavoConnection[i] = GetCDPConnection();

					// validate
					if (aDratavoConnection[i] == null) 
					{
						// fire OnCompletion Event
						onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnEnd, MessageClass.Error, "Failed to open specified number of connections.");
						return;
					}
					else
						onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnProgress, MessageClass.Info, string.Format("Opened {0}th connection.", i+1));					
				}

				Thread.Sleep(60 * 1000);

				// fire OnCompletion Event
				onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnEnd, MessageClass.Info, "");
			}
			finally
			{
				// release connection objects
				for(i = 0; i < aDratavoConnection.Length; i++)
				{
					// Slots after the first failed acquire are still null and are skipped.
					if (aDratavoConnection[i] != null)
						PutCDPConnection(aDratavoConnection[i]);
				}			
			}
		}
	}
}
