namespace AccessControl.Handlers
{
    /// <summary>
    /// Marks the handlers of a door controller type (ASP, Pelnorex); each answers a swipe through its
    /// own Validate(cardId, entryPoint) with its own reply type, so the interface names no member.
    /// </summary>
    public interface IControllerHandler
    {
    }
}
