/*
 * Returns a new random GUID string, different on every call.
 */
using System;

public static class CommonMethods
{
    public static string GetUserID()
    {
        return Guid.NewGuid().ToString();
    }
}
