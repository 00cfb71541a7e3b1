/*
 * Pairs a view name with the view's Type.
 */
using System;

namespace BRARIVIA.Docking.Providers
{
    public class ViewInfo
    {
        public string Name { get; set; }
        public Type ViewType { get; set; }
    }
}
