/*
 * Settings that DataBuilder.build reads to generate test directories, files and revision passes.
 */
namespace dratavo.test
{
	/// <summary>
	/// Summary description for DataBuilderSpec.
	/// </summary>
	public class DataBuilderSpec
	{
		public string mTargetDirectory;
		public long mDirectoryLength;
		public long mDirectoryDepth;
		public long mLargestFileSize;
		/// <summary>
		/// Count of hundred-character lines written per file.
		/// </summary>
		public int mBlockSize;
		public long mNumberOfFiles;
		public long mNumberOfFileRevisions;
		public int mFileCountSleep;

		public DataBuilderSpec()
		{}
	}
}
