using System;
using System.Collections;
using Dratavo.CDPClientCore;
namespace dratavo.tester
{
	/// <summary>
	/// Deletes clients whose names start with the prefix, creates OwnerIdCount new ones, assigns
	/// each the policy named by the prefix, then counts the clients that carry the prefix.
	/// </summary>
	[Serializable]
	public sealed class OwnerPolicyMappingVolumeTest : TesterProcessBase
	{
		// test parameter
		public string OwnerIdPrefix;		
		public int OwnerIdCount;

		// constructor
		public OwnerPolicyMappingVolumeTest()
		{
			mName = "Owner-Policy mapping volume test";
			mDescription = "Applying single policy on large number of clients.";

			OwnerIdPrefix = "";
			OwnerIdCount = 0;
		}

		// clone
		public override object Clone()
		{
			// The clone is a fresh instance with default values; the prefix and count are not
			// copied.
			return new OwnerPolicyMappingVolumeTest();
		}
		public override string[] getParameterNames()
		{
			return new string[]{"OwnerIdPrefix", "OwnerIdCount"};	
		}
		/// <summary>
		/// Both the description and a non-empty prefix are needed, or nothing changes; a count that
		/// is missing, non-numeric or not positive becomes 1.
		/// </summary>
		public override void InitializeTestParameter(string _description, Hashtable _parameters)
		{
			// read test parameter
			string szOwnerIdPrefix = (string)_parameters["OwnerIdPrefix"];
			string szOwnerIdCount = (string)_parameters["OwnerIdCount"];			

			// convert to numeric values
			int nOwnerIdCount = 0; try { nOwnerIdCount = int.Parse(szOwnerIdCount);} catch {nOwnerIdCount = 0;} if (nOwnerIdCount <= 0) nOwnerIdCount = 1;

			// update test description and test parameters
			if (_description != null && _description.Length > 0 && szOwnerIdPrefix != null && szOwnerIdPrefix.Length > 0)
			{
				mDescription = _description;

				OwnerIdPrefix = szOwnerIdPrefix;
				OwnerIdCount = nOwnerIdCount;
			}
		}


		// entry point
		public override void Run()
		{			
			// validate test properties
			if (this.OwnerIdPrefix.Length == 0) return;

			// acquire connection object
			DratavoConnection cdpConnection = GetCDPConnection();
			
			// The connection is acquired before the try block, so an exception here or in the
			// policy construction never reaches the finally release.
			OnTaskEvent onTaskEvent = new OnTaskEvent(RaiseOnTaskEvent);

			// owner id prefix for comparison
			string ownerIdPrefix = this.OwnerIdPrefix.ToLower();

			// create policy
			Policy policy = new Policy(0, this.OwnerIdPrefix, "Policy created by test script", true, false, true, false, true, 1024*1024*1024, 0, 10, 1, "tmp", new BackupItem[]{new BackupItem(cdpConnection.GetLocalClientName(), @"C:\Test", "", 0, BackupType.Folder, false, true, 0, null)}, new ApplicationBackupItem[]{ApplicationBackupItem.getApplicationBackupItem(ApplicationBackupItem.MSOutlook), ApplicationBackupItem.getApplicationBackupItem(ApplicationBackupItem.MSOutlookExpress), ApplicationBackupItem.getApplicationBackupItem(ApplicationBackupItem.WindowsPersonal)});

			try
			{
				// fire OnStart Event
				onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnStart, MessageClass.Info, "");
			
				// proceed only if is connection with admin privilege
				if (cdpConnection.UserName.Length > 0)
				{
					// delete existing policy
					TesterFunc.DeletePolicy(this.OwnerIdPrefix, cdpConnection, onTaskEvent, this.EventContext);			

					// add policy
					TesterFunc.AddPolicy(policy, cdpConnection, onTaskEvent, this.EventContext);
			        
					// delete all clients
					DratavoClient[] clients = TesterFunc.GetClients(cdpConnection, onTaskEvent, this.EventContext);
					// Names are compared in lower case, so earlier clients match the prefix
					// whatever their case, and any other client that happens to share the prefix
					// is deleted too.
					for(int i = 0; i < clients.Length; i++) if (clients[i].Name.ToLower().StartsWith(ownerIdPrefix)) TesterFunc.DeleteClient(clients[i].Name, cdpConnection, onTaskEvent, this.EventContext); 
					// Dropping the first list makes the later check read a new list from the
					// server.
					clients = null;

					// add specified number of clients and update policy
					for(int i = 0; i < this.OwnerIdCount; i++)
					{
						// add client
						TesterFunc.AddClient(this.OwnerIdPrefix + " " + (i+1).ToString("0##########"), cdpConnection, onTaskEvent, this.EventContext);
				        
						// update client policy
						TesterFunc.UpdateClientPolicy(this.OwnerIdPrefix + " " + (i+1).ToString("0##########"), policy.Name, cdpConnection, onTaskEvent, this.EventContext);
					}

					// verify result
					clients = TesterFunc.GetClients(cdpConnection, onTaskEvent, this.EventContext); 
					// The count includes every client whose name starts with the prefix, so a
					// client that could not be deleted makes the total disagree with OwnerIdCount.
					int clientCount = 0; 
					// A client with the wrong policy raises an Error OnEnd event and does not lower
					// the count, which decides the final result.
					for(int i = 0; i < clients.Length; i++) 
						if (clients[i].Name.ToLower().StartsWith(ownerIdPrefix))
						{
							// increment count
							clientCount++;

							// validate client policy
							if (string.Compare(clients[i].PolicyName, policy.Name, true) != 0) 
								onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnEnd, MessageClass.Error, "Failed to update policy for " + clients[i].Name); 
						}

					// verify result
					if (clientCount == this.OwnerIdCount)
						onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnEnd, MessageClass.Info, "");
					else
						onTaskEvent(this.EventContext, TaskId.Test, TaskOp.None, this.Description, EventPhase.OnEnd, MessageClass.Error, "Failed to create specified number of owner-policy mapping.");				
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
