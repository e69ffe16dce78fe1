// The Telbeno.Zalsatia.Helper.CommonHelpers namespace: the in-build files import it (OutlookRibbon.DocumentJobs.cs)
// and take nothing from it.
namespace Telbeno.Zalsatia.Helper.CommonHelpers
{
}
