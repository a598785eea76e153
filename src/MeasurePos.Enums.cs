/*
 * Option sets that FindCircle passes on to MeasurePos.FindEdgesPts unchanged.
 */
namespace DradaZo
{
  public enum Selection
  {
    First,
    Last,
    All,
    Strongest,
    Weakest
  };
  public enum Translation
  {
    Positive,
    Negative,
    All,
  };
}
