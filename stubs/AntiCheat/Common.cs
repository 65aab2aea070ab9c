// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.Common namespace: GameAPI.cs imports it but
// uses none of its types, so the namespace only has to exist.
namespace CodeStage.AntiCheat.Common
{
}
