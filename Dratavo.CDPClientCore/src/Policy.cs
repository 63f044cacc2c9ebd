/*
 * Holds backup policy settings: identity, feature flags, local and offsite quotas, revision and
 * priority limits, an exclusion filter, root items and applications. Read decodes these fields
 * from a native stream in a fixed order and then moves an offsite marker out of each root's
 * OwnerPath into IsOffsite. The full constructor marks every application as policy-based.
 * CompareTo orders policies by name, ignoring case, and Clone gives a shallow copy.
 */
using System;

namespace Dratavo.CDPClientCore
{
    // Data Definition
    public class Policy : IComparable
    {
        public UInt64 Id;
        public String Name;
        public String Description;
        public bool RemoteAccessEnabled;
        public bool RemoteShareEnabled;
        public bool OffsiteStorageEnabled;
        public bool IsDefault;
        public bool LocalManagementEnabled;
        public UInt64 LocalQuota;
        public UInt64 OffsiteQuota;
        public Int32 RevisionLimit;
        public Int32 Priority;
        public string BackupExclusionFilter;
        public BackupItem[] Roots;
        public ApplicationBackupItem[] Applications;

        public Policy()
        {
            Id = 0;
            Name = "";
            Description = "";
            RemoteAccessEnabled = true;
            RemoteShareEnabled = true;
            OffsiteStorageEnabled = true;
            IsDefault = false;
            LocalManagementEnabled = true;
            // 1024 * 1024 * 1024 is an int (1073741824); multiplying by 10L widens it to long, so
            // the default is 10737418240 bytes, 10 GiB, without int overflow.
            LocalQuota = 1024 * 1024 * 1024 * 10L;
            OffsiteQuota = 1024 * 1024 * 1024 * 10L;
            RevisionLimit = 100;
            Priority = 100;
            BackupExclusionFilter = "";
            Roots = new BackupItem[0];
            Applications = new ApplicationBackupItem[0];
        }
        // Creates a Policy.  Converts quotas to gigabytes if isGBScale is true.
        public Policy(bool isGBScale) : this()
        {
            if (isGBScale)
            {
                // With the 10 GiB default, 10737418240 / 1073741824 = 10. This scaling applies
                // only to the defaults set by this() and has no effect on later assignments.
                this.LocalQuota = this.LocalQuota / (1024 * 1024 * 1024);
                this.OffsiteQuota = this.OffsiteQuota / (1024 * 1024 * 1024);
            }
        }

        public Policy(UInt64 _id, string _name, string _description, bool _remoteAccessEnabled, bool _remoteShareEnabled, bool _offsiteStorageEnabled, bool _isDefault, bool _localManagementEnabled, UInt64 _localQuota, UInt64 _offsiteQuota, Int32 _revisionLimit, Int32 _priority, string _backupExclusionFilter, BackupItem[] _roots, ApplicationBackupItem[] _applications)
        {
            Id = _id;
            Name = _name;
            Description = _description;
            RemoteAccessEnabled = _remoteAccessEnabled;
            RemoteShareEnabled = _remoteShareEnabled;
            OffsiteStorageEnabled = _offsiteStorageEnabled;
            IsDefault = _isDefault;
            LocalManagementEnabled = _localManagementEnabled;
            LocalQuota = _localQuota;
            OffsiteQuota = _offsiteQuota;
            RevisionLimit = _revisionLimit;
            Priority = _priority;
            BackupExclusionFilter = _backupExclusionFilter;
            // Roots is stored as given, while a null Applications is replaced by an empty array.
            Roots = _roots;
            Applications = (_applications == null) ? new ApplicationBackupItem[0] : _applications;
            // Every application handed to a policy is flagged as policy-based and not
            // client-based, which changes the caller's objects directly.
            foreach (var application in Applications)
            {
                application.IsClientBased = false;
                application.IsPolicyBased = true;
            }
        }

        internal static Policy Read(IDratavoReader _reader)
        {
            // Arguments are evaluated left to right, so this sequence is the wire order: a uint64
            // id, then name, description, five flags, two uint64 quotas, two int32 values, the
            // filter, the root list and the application list.
            var policy = new Policy(_reader.readUInt64(), _reader.readString(), _reader.readString(),
                                 _reader.readBool(), _reader.readBool(), _reader.readBool(),
                                 _reader.readBool(), _reader.readBool(),
                                 _reader.readUInt64(), _reader.readUInt64(),
                                 _reader.readInt32(), _reader.readInt32(), _reader.readString(),
                                 BackupItem.ReadList(_reader), ApplicationBackupItem.ReadList(_reader));
            for (var i = 0; i < policy.Roots.Length; ++i)
            {
                // On the wire, a root's OwnerPath carries semicolon-separated markers instead of a
                // path. It is cleared, and IsOffsite is set when any token equals "IsOffsite"
                // ignoring case; "x;isoffsite", for example, sets it. No token ever sets it back
                // to false.
                string[] vars = policy.Roots[i].OwnerPath.Split(';');
                policy.Roots[i].OwnerPath = "";
                for (int j = 0; j < vars.Length; ++j)
                    if (String.Compare(vars[j], "IsOffsite", true) == 0)
                        policy.Roots[i].IsOffsite = true;
            }
            return policy;
        }

        internal static Policy[] ReadList(IDratavoReader _reader)
        {
            var policies = new Policy[_reader.readUInt32()];
            for (int i = 0; i < policies.Length; ++i)
                policies[i] = Read(_reader);
            return policies;
        }

        internal static Policy[] ReadList(IntPtr ptr)
        {
            // A null pointer yields an empty array, and nothing is freed.
            if (ptr == IntPtr.Zero)
                return new Policy[0];

            try
            {
                return ReadList(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }

        public int CompareTo(Object obj)
        {
            if (obj == null)
                return 1;

            // When compared with a plain string, the string is matched against Name, ignoring
            // case; any other non-Policy object makes the cast throw.
            if (obj is System.String)
                return String.Compare(Name, (String)obj, true);
            return String.Compare(Name, ((Policy)obj).Name, true);
        }

        // This is because MemberwiseClone() is protected.
        public Policy Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the Roots and Applications arrays
            // and their items with the original.
            return (Policy)(MemberwiseClone());
        }

        public ApplicationBackupItem[] getApplications()
        {
            // Delegates the filtering of Applications to ApplicationBackupItem.getApplications.
            return ApplicationBackupItem.getApplications(Applications);
        }

        public ApplicationBackupItem[] getCommonDataFolders()
        {
            return ApplicationBackupItem.getCommonDataFolders(Applications);
        }
    }
}
