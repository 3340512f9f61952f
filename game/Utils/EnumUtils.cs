using System;

namespace Utils
{
    public static class EnumUtils
    {
        /// <summary>
        /// Marks a [Flags] enum field, so the inspector lets several of its values be picked at
        /// once. It changes nothing at run time.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        public class EnumFlagsAttribute : Attribute
        {
        }
    }
}
