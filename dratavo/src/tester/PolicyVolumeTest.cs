/*
 * Volume-tests policy creation: Run removes every existing policy whose name starts with
 * PolicyNamePrefix, adds PolicyCount copies of one template policy under numbered names, then
 * lists policies again and reports success only if the number with that prefix equals PolicyCount.
 * The work needs an admin connection, judged by a non-empty UserName, and the connection is
 * returned in a finally block.
 */
using System;
using System.Collections;
using Dratavo.CDPClientCore;
namespace dratavo.tester
{
	[Serializable]
	public sealed class PolicyVolumeTest : TesterProcessBase
	{
		// test parameter
		public string PolicyNamePrefix;		
		public int PolicyCount;

		// constructor
		public PolicyVolumeTest()
		{
			mName = "Policy volume test";
			mDescription = "Volume test for creation and deletion of policy.";

			PolicyNamePrefix = "";
			PolicyCount = 0;
		}

		// clone
		public override object Clone()
		{
			return new PolicyVolumeTest();
		}

		public override string[] getParameterNames()
		{
			return new string[]{"PolicyNamePrefix", "PolicyCount"};	
		}
		public override void InitializeTestParameter(string _description, Hashtable _parameters)
		{
			// read test parameter
			string szPolicyNamePrefix = (string)_parameters["PolicyNamePrefix"];
			// A missing key yields null, which int.Parse rejects; any parse failure or
			// non-positive value becomes 1.
			string szPolicyCount = (string)_parameters["PolicyCount"];			

			// convert to numeric values
			int nPolicyCount = 0; try { nPolicyCount = int.Parse(szPolicyCount);} catch {nPolicyCount = 0;} if (nPolicyCount <= 0) nPolicyCount = 1;

			// update test description and test parameters
			if (_description != null && _description.Length > 0 && szPolicyNamePrefix != null && szPolicyNamePrefix.Length > 0)
			{
				// Both fields change only when description and prefix are non-empty; otherwise the
				// prefix stays empty and Run returns at once.
				mDescription = _description;

				PolicyNamePrefix = szPolicyNamePrefix;
				PolicyCount = nPolicyCount;
			}
		}


		// entry point
		public override void Run()
		{			
			// validate test properties
			if (this.PolicyNamePrefix.Length == 0) return;

			// acquire connection object
			DratavoConnection cdpConnection = GetCDPConnection();
			
			OnTaskEvent onTaskEvent = new OnTaskEvent(RaiseOnTaskEvent);

			// policy name prefix for comparison
			string policyNamePrefix = this.PolicyNamePrefix.ToLower();

			// create policy object
			Policy policy = new Policy(0, this.PolicyNamePrefix, "Policy created by test script", true, false, true, false, true, 1024*1024*1024, 0, 10, 1, "tmp", new BackupItem[]{new BackupItem(cdpConnection.GetLocalClientName(), @"C:\Test", "", 0, BackupType.Folder, false, true, 0, null)}, new ApplicationBackupItem[]{ApplicationBackupItem.getApplicationBackupItem(ApplicationBackupItem.MSOutlook), ApplicationBackupItem.getApplicationBackupItem(ApplicationBackupItem.MSOutlookExpress), ApplicationBackupItem.getApplicationBackupItem(ApplicationBackupItem.WindowsPersonal)});

			try
			{
				// fire OnStart Event
				onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnStart, MessageClass.Info, "");
			
				// proceed only if is connection with admin privilege
				if (cdpConnection.UserName.Length > 0)
				{
					// delete existing policies
					Policy[] policies = TesterFunc.GetPolicies(cdpConnection, onTaskEvent, this.EventContext);
					// Matching compares against the lowered prefix, so it ignores case, and any
					// policy starting with the prefix is deleted, not only ones this test created;
					// for example, prefix Test also removes Testing.
					for(int i = 0; i < policies.Length; i++) if (policies[i].Name.ToLower().StartsWith(policyNamePrefix)) TesterFunc.DeletePolicy(policies[i].Name, cdpConnection, onTaskEvent, this.EventContext); 
					policies = null;

					// add specified number of policies
					for(int i = 0; i < this.PolicyCount; i++)
					{
						// add policy
						policy.Name = this.PolicyNamePrefix + " " + (i+1).ToString("0##########");
						// The one policy object is renamed before each add, and the format pads
						// the number to eleven digits, so i = 0 with prefix Vol gives the name Vol
						// 00000000001.
						TesterFunc.AddPolicy(policy, cdpConnection, onTaskEvent, this.EventContext);
					}

					// verify result
					policies = TesterFunc.GetPolicies(cdpConnection, onTaskEvent, this.EventContext); 
					int policyCount = 0; 
					// Counting uses the same prefix match, so after a clean run with PolicyCount 3
					// exactly three names match and the Info end event fires; any failed add
					// leaves the count short and an Error end event fires.
					for(int i = 0; i < policies.Length; i++) if (policies[i].Name.ToLower().StartsWith(policyNamePrefix)) policyCount++; 
			        
					// verify result
					if (policyCount == this.PolicyCount)
						onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnEnd, MessageClass.Info, "");
					else
						onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnEnd, MessageClass.Error, "Failed to create specified number of polices.");				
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
