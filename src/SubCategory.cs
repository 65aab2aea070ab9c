/// <summary>
/// Small enums shared by the gacha views and InfiniteScroll, imported with
/// "using static SubCategory;".
/// </summary>
public static class SubCategory {
  /// <summary>
  /// Slots of the data InfiniteScroll.SetInfo receives: the current index, then the item count.
  /// </summary>
  public enum TalkUIData {
    Index = 0,
    Count = 1,
  }

  /// <summary>
  /// Children of the scroll grid: the shown item sits in the middle of three.
  /// </summary>
  public enum ChildIndex {
    Left = 0,
    Middle = 1,
    Right = 2,
  }

  /// <summary>
  /// What a gacha machine consumes, the currency id in gacha_Data.consumption.
  /// </summary>
  public enum ConsumeType {
    Friend = (int)ENUM.Currency.friend_point,
  }
}
