/// <summary>
/// Extra parts a character frame can show. CharacterFrame.SetInfo asks each one it finds on
/// its object to fill in its part, from the unit data or from the given values.
/// </summary>
public interface IStarQuality {
  void SetAdditionalInfo();
  void SetAdditionalInfo(int star_lv, int quality_lv);
}

public interface ILevelRarity {
  void SetAdditionalInfo();
  void SetAdditionalInfo(int level, int star_lv, int quality_lv);
}

public interface ISoulRarity {
  void SetAdditionalInfo();
}

public interface IBattle {
  void SetAdditionalInfo();
}

public interface ISupport {
  void SetAdditionalInfo();
}
