/*
 * Contract for an object that reports the name of the view region it belongs to.
 */
namespace PelnoDor.Infrastructure
{
    public interface IViewRegionRegistration
    {
        string RegionName { get; }
    }
}
