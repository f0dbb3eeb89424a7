/*
 * Declares two parameterless delegates: a rule check returning bool and a void request callback.
 */
using System;

namespace WpfMvvmCore.Common.Delegates
{
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public delegate bool RuleDelegate();

    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public delegate void RequestDelegate();
}
