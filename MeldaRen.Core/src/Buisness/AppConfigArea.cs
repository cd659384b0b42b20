namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Represents a configurable area of the application
    /// </summary>
    public class AppConfigArea
    {
       /// <summary>
       /// Identifies one configurable area of the application.
       /// </summary>
       public int Id { get; set; }

       public string Name { get; set; }

       public string Description { get; set; }

       public string HelpText { get; set; }

       /// <summary>
       /// Shows whether this area's settings may be copied.
       /// </summary>
       public bool CanBeCopied { get; set; }
    }
}
