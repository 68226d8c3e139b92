/*
 * Defines an attribute with no properties, so only its presence can be checked.
 */
using System;

namespace TaldaLor
{
    public class CadCommandContainerAttribute : Attribute
    {
        public CadCommandContainerAttribute()
        {
        }
    }
}
