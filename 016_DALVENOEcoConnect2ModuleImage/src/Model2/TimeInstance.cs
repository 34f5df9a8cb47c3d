/*
 * Plain data holder that pairs a validity time with an integer count.
 */
using System;

namespace DALVENO.EcoConnect2.Module.Image.Model2
{
    public class TimeInstance
    {
        public DateTime ValidityTime { get; set; }

        public int Count { get; set; }   
    }
}
