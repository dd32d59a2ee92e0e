/*
 * Internal update link that reads an int, writes a counted byte buffer and reports progress.
 */
namespace CalnoRix
{
    internal interface IUpdateComm
    {
        int Get();

        void Write(byte[] data, int count);

        void ReportProgress(int progress);
    }
}
