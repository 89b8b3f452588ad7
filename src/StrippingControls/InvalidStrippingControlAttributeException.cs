using System;

namespace AlreTro.StrippingControls
{
    /// <summary>
    /// A stripping-control attribute that cannot be applied; it stops the link.
    /// </summary>
    public class InvalidStrippingControlAttributeException : Exception
    {
        public InvalidStrippingControlAttributeException(string message) : base(message)
        {
        }
    }
}
