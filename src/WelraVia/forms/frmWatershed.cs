namespace org.renlarex.watershed.spatial.forms
{
    /// <summary>
    /// the watershed form of an earlier use case, held by WelraVia
    /// </summary>
    public class frmWatershed
    {
    }
}
