/*
 * Holds app settings and user state mapped to JSON keys through JsonDataMember attributes.
 * ToString dumps every property for logging, one per line, in declaration order.
 */
using System;
using System.Text;
using cyreno.Unity.Infrastructure.Serialization.Json;

namespace Assets.Scripts.JsonDataObjects
{
    public class AppLocalData
    {
        [JsonDataMember(Name = "IsSoundOn")]
        public bool IsSoundOn { get; set; }

        [JsonDataMember(Name = "RemoteServerAddress")]
        public string RemoteServerAddress {get; set; }

        [JsonDataMember(Name = "InstalledAppVersion")]
        public string InstalledAppVersion { get; set; }

        [JsonDataMember(Name = "InstallDate")]
        public DateTime InstallDate { get; set; }

        [JsonDataMember(Name = "UserPreviousBet")]
        public int UserPreviousBet {get; set; }

        [JsonDataMember(Name = "UserCurrentSavedBet")]
        public int UserCurrentSavedBet{ get; set; }

        
        /// <summary>
        /// String concatenation prints a null string property as an empty value rather than
        /// throwing, and InstallDate is formatted by DateTime's ToString with the current culture.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("IsSoundOn: " + IsSoundOn);
            builder.AppendLine("RemoteServerAddress: " + RemoteServerAddress);
            builder.AppendLine("InstalledAppVersion: " + InstalledAppVersion);
            builder.AppendLine("InstallDate: " + InstallDate);
            builder.AppendLine("UserPreviousBet: " + UserPreviousBet);
            builder.AppendLine("UserCurrentSavedBet: " + UserCurrentSavedBet);
            return builder.ToString();
        }
    }
}
