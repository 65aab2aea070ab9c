namespace APIClass {
  /// <summary>
  /// Marks a reply class whose dictionaries the server keys with numbers. Nothing reads it.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Class)]
  public class NumberKeysAttribute : System.Attribute {
  }

  /// <summary>
  /// Marks a reply class whose dictionaries the server keys with strings. Nothing reads it.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Class)]
  public class StringKeysAttribute : System.Attribute {
  }
}
