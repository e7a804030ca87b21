/*
 * Keeps one static list of types shared process-wide; constructing an instance sets nothing up.
 */
using System;
using System.Collections.Generic;

namespace AppFramworkComponents.ControlObjects
{
    class ControlObjectMethodCollections
    {
        public static List<Type> ControlObjectListCollections = new List<Type>();
        public ControlObjectMethodCollections()
        {
        }
    }
}
