/// <summary>
/// One achievement as the notification popup shows it: its text, and its progress toward the
/// target before and after the step that raised the notification.
/// </summary>
public partial class Achievement
{
	public enum EStatus
	{
		IN_PROGRESS,
		COMPLETED
	}

	public string text;
	public int prevProgress;
	public int progress;
	public int progressTarget;
	public EStatus status;
}
