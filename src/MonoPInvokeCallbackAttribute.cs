/*
 * Marker attribute with no runtime behaviour; Social_iOS tags its native callbacks with it.
 */
using System;

public class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type t)
    {
    }
}
