namespace DradaZo
{
  /// <summary>
  /// Has only an empty constructor, so instances carry no state.
  /// </summary>
  public class KProcess
  {
    public KProcess()
    {
    }
  }
}
