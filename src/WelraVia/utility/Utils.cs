namespace org.renlarex.utility
{
    /// <summary>
    /// general utilities of the plug-in
    /// </summary>
    public class Utils
    {
        BitFactory.Logging.Logger myLogger = null;

        public Utils(BitFactory.Logging.Logger aLogger)
        {
            myLogger = aLogger;
        }
    }
}
