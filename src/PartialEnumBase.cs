/// <summary>
/// Base for types that must supply a protected, settable string Id.
/// </summary>
public abstract class PartialEnumBase
{
	protected abstract string Id { get; set; }
}
