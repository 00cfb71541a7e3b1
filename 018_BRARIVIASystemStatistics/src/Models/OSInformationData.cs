/*
 * Carries the operating-system details of a client machine as plain settable properties over
 * private fields, extending ClientDataBase. Version numbers read 0 and strings read null until
 * assigned.
 */
using BRARIVIA.SystemStatistics;

namespace BRARIVIA.SystemStatistics.Models
{
    public class OSInformationData : ClientDataBase
    {
        private int versionMajor;
        private int versionMinor;
        private int buildNumber;
        private string servicePack;
        private string osArchitectures;
        private bool isVirtual;
        /// <summary>
        /// Stored apart from isVirtual, so a type name can be present while IsVirtual is false; no
        /// link between the two is kept.
        /// </summary>
        private string virtualMachineType;
        private string caption;

        public int VersionMajor { get => versionMajor; set => versionMajor = value; }
        public int VersionMinor { get => versionMinor; set => versionMinor = value; }
        public int BuildNumber { get => buildNumber; set => buildNumber = value; }
        public string ServicePack { get => servicePack; set => servicePack = value; }
        public string OSArchitectures { get => osArchitectures; set => osArchitectures = value; }
        public bool IsVirtual { get => isVirtual; set => isVirtual = value; }
        public string VirtualMachineType { get => virtualMachineType; set => virtualMachineType = value; }
        public string Caption { get => caption; set => caption = value; }
    }
}
