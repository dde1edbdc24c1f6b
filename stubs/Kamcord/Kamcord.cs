// Stand-in for the Kamcord recording SDK: recording is never enabled, so nothing is recorded or uploaded.
public static class Kamcord
{
    public delegate void VideoFinishedUploadingCallback(string videoID, bool success);

    // Raised when an uploaded video finishes; never, as nothing is recorded.
    public static event VideoFinishedUploadingCallback videoFinishedUploading;

    public static bool IsEnabled() { return false; }

    public static bool IsRecording() { return false; }

    // The SDK ignores these calls while recording is disabled.
    public static void StartRecording() { }

    public static void StopRecording() { }

    public static void Pause() { }

    public static void ShowView() { }
}
