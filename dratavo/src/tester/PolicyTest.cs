using System;
using System.Collections;
using Dratavo.CDPClientCore;
namespace dratavo.tester
{
	/// <summary>
	/// Creates a policy named PolicyName, reads it back and deletes it again; nothing is left on
	/// the server after a complete run.
	/// </summary>
	[Serializable]
	public sealed class PolicyTest : TesterProcessBase
	{
		// test parameter
		public string PolicyName;

		// constructor
		public PolicyTest()
		{			
			mName = "Policy test";
			mDescription = "Test creation and deletion of policy.";

			PolicyName = "";
		}

		// clone
		public override object Clone()
		{
			// The clone is a fresh instance; PolicyName is not copied.
			return new PolicyTest();
		}

		public override string[] getParameterNames()
		{
			return new string[]{"PolicyName"};	
		}
		/// <summary>
		/// An empty PolicyName is allowed here, but Run then returns without firing any event.
		/// </summary>
		public override void InitializeTestParameter(string _description, Hashtable _parameters)
		{
			// read test parameter
			string szPolicyName = (string)_parameters["PolicyName"];			

			// update test description and test parameters
			if (_description != null && _description.Length > 0 && szPolicyName != null)
			{
				mDescription = _description;

				PolicyName = szPolicyName;
			}
		}

		// entry point
		public override void Run()
		{			
			// validate test properties 
			if (PolicyName.Length == 0) return;

			// acquire connection object
			DratavoConnection cdpConnection = GetCDPConnection();

			// The connection comes from before the try block, so a failure while building the
			// policy skips the finally release.
			OnTaskEvent onTaskEvent = new OnTaskEvent(RaiseOnTaskEvent);

			// create policy
			Policy policy = new Policy(0, PolicyName, "Policy created by test script", true, false, true, false, true, 1024*1024*1024, 0, 10, 1, "", new BackupItem[]{new BackupItem(cdpConnection.GetLocalClientName(), @"C:\Test", "", 0, BackupType.Folder, false, true, 0, null)}, new ApplicationBackupItem[]{ApplicationBackupItem.getApplicationBackupItem(ApplicationBackupItem.MSOutlook), ApplicationBackupItem.getApplicationBackupItem(ApplicationBackupItem.MSOutlookExpress)});

			// An empty UserName is taken to mean the connection has no admin rights, and the test
			// ends with an error event.
			try
			{
				// fire OnStart Event
				onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnStart, MessageClass.Info, "");

				// proceed only if is connection with admin privilege
				if (cdpConnection.UserName.Length > 0)
				{
					// delete existing policy (to be safe)
					TesterFunc.DeletePolicy(policy.Name, cdpConnection, onTaskEvent, this.EventContext);			

					// add policy
					TesterFunc.AddPolicy(policy, cdpConnection, onTaskEvent, this.EventContext);

					// get policy
					TesterFunc.GetPolicy(policy.Name, cdpConnection, onTaskEvent, this.EventContext);			
				
					// delete policy 
					TesterFunc.DeletePolicy(policy.Name, cdpConnection, onTaskEvent, this.EventContext);							

					// fire OnCompletion Event
					onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnEnd, MessageClass.Info, "");
				}
				else
				{
					// fire OnCompletion Event
					onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnEnd, MessageClass.Error, "Requires connection with admin privileges.");
				}
			}
			finally
			{
				// release connection object
				PutCDPConnection(cdpConnection);
			}
		}
	}
}
