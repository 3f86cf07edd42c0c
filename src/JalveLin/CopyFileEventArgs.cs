/*
 * Carries the reason a copy finished, Normal, Cancel or Error, to CopyFinished handlers in the
 * read-only Reason field.
 */
using System;
namespace JalveLin
{
	public enum CopyFinishedReason : int
	{
		Normal,
		Cancel,
		Error
	}
    public delegate void CopyFinishedEventHandler(object sender, CopyFileEventArgs cfe);
    public class CopyFileEventArgs:EventArgs
    {
        public readonly CopyFinishedReason Reason;

        public CopyFileEventArgs(CopyFinishedReason FinishedReason)
        {
            this.Reason = FinishedReason;
        }
    }
}
