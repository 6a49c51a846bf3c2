/*
 * Carries one progress report as three public doubles for progress, elapsed time and speed, all
 * set together by the constructor.
 */
namespace FreeAllDownload
{
    public class DownloadProgressData
    {
        public DownloadProgressData( double progress, double elapsedTime, double speed )
        {
            dProgress = progress;
            dElapsedTime = elapsedTime;
            dSpeed = speed;
        }
        public double dProgress;
        public double dElapsedTime;
        public double dSpeed;
    }
}
