/*
 * Holds one static list of types for the whole process, which any code in this assembly can add to
 * and read.
 */
using System;
using System.Collections.Generic;

namespace AppFramworkComponents.TestImplementation
{
    /// <summary>
    /// The intent of this class is to collect all test methods used in other dlls
    /// </summary>
    class TestMethodCollections
    {
        public static List<Type> TestListCollections = new List<Type>();
    }
}
