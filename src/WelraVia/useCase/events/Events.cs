namespace org.renlarex.useCase.events
{
    /// <summary>
    /// the plug-in's use-case events, held by WelraVia
    /// </summary>
    public class Events
    {
    }
}
