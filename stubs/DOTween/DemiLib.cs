// Stand-in for DemiLib (ships with DOTween): the namespace DG.DemiLib.Extensions, imported by
// Shop_Main.cs, which uses nothing from it.
namespace DG.DemiLib.Extensions
{
}
