namespace MeldaRen.Core.Transport.ResultObjects.Base
{
  /// <summary>
  /// Base class for all asmx service web method return types
  /// </summary>
  public abstract class BaseResponseObject
  {
    /// <summary>
    /// The result object containing both Success/Failure enum and any message text
    /// </summary>
    public SuccessFailureWithMessage Result { get; set; }

    /// <summary>
    /// Always set default items
    /// </summary>
    public BaseResponseObject ()
    {
      // Ensures Result is never null for a response built with the parameterless constructor, so
      // ToString can call it directly.
      Result = new SuccessFailureWithMessage();
    }

    /// <summary>
    /// Stores the given message as it is; passing null leaves Result null and makes ToString throw.
    /// </summary>
    public BaseResponseObject(SuccessFailureWithMessage message)
    {
      Result = message;
    }

    public override string ToString()
    {
      return Result.ToString();
    }
  }
}
