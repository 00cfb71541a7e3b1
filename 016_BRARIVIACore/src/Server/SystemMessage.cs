/*
 * Holds one system message as a plain settable data object and turns its main text fields into a
 * single string.
 */
using BRARIVIA.Core.Server;
using System;

namespace BRARIVIA.Core.Server
{
    public class SystemMessage
    {
        public long Id { get; set; }
        
        public SystemMessageTypes Type { get; set; }
        
        public DateTime Time { get; set; }
        
        public string Author { get; set; }
        
        public string Header { get; set; }
        
        public string Message { get; set; }
        
        public string Url { get; set; }
        
        public string UrlDescription { get; set; }
        
        public bool AddApiKeyToUrl { get; set; }

        public bool AddLocalizationToUrl { get; set; }
        
        public bool SendToAmplitude { get; set; }
        
        public string PromotionId { get; set; }

       
        /// <summary>
        /// Joins Author, Type, Header and Message in that order, each preceded by a fragment from
        /// StringTable; Id, Time, the Url fields, PromotionId and the flags are left out.
        /// </summary>
        public override string ToString()
        {
            return $"{StringTable.bsp(-1817426012)}{Author}{StringTable.bsp(-1817424098)}{Type}{StringTable.bsp(-1817412482)}{Header}{StringTable.bsp(-1817412489)}{Message}";
        }
    }
}
