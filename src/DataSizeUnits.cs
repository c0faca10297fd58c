/*
 * Byte multipliers for each size unit, each 1024 times the last.
 */
namespace SABnzbdMonitor 
{
    enum DataSizeUnits
    {
        Bytes = 1,
        KB = 1024,
        MB = 1048576,
        GB = 1073741824
    }
}
