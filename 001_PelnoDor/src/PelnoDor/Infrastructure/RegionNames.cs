/*
 * String constants naming the four view regions used by the shell; each value equals its
 * constant's name.
 */
namespace PelnoDor.Infrastructure
{
    public static class RegionNames
    {
        /// <summary>
        /// Because these are const, their values are copied into referencing assemblies at build
        /// time, so changing one means rebuilding those callers.
        /// </summary>
        public const string DriversRegion = "DriversRegion";
        public const string VehiclesRegion = "VehiclesRegion";
        public const string ScheduleRegion = "ScheduleRegion";
        public const string FilesRegion = "FilesRegion";
    }
}
