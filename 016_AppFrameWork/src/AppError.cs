/*
 * Two exception types that carry only a message; both derive straight from Exception, so catching
 * one never catches the other.
 */
using System;

namespace AppFrameWork
{
    public class AppFrameWorkException : Exception
    {
        public AppFrameWorkException(string strException) : base(strException)
        {

        }
    }

    public class AppFrameWorkUserStopException : Exception
    {
        public AppFrameWorkUserStopException(string strException) : base(strException)
        {

        }
    }
}
