namespace Utils.Common.SystemStatistics
{
}
