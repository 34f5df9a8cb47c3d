using System;

namespace Dalveno.EcoConnect2.Module.MapViewer.model
{
    public class Token
    {
        public string Value { get; set; }

        public DateTime Expiry { get; set; }

        public bool IsExpired
        {
            get
            {
                // if there is no value then it is NOT expired
                if (string.IsNullOrWhiteSpace(Value))
                {
                    return false;
                }

                // if the expiry time is in the past then it is expired
                return DateTime.Compare(Expiry, DateTime.UtcNow) < 1;
            }
        }
    }
}
