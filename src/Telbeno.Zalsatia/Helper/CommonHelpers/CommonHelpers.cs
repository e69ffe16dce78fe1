// The Telbeno.Zalsatia.Helper.CommonHelpers namespace: the in-build files import it (VSTO/OutlookRibbon.cs)
// and take nothing from it.
namespace Telbeno.Zalsatia.Helper.CommonHelpers
{
}
