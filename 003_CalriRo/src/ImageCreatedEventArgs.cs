/*
 * Carries an image's bytes, type, path and name to the handlers of image creation events; every
 * property is set by the code that raises the event.
 */
using System;

namespace CalriRo
{
    /// <summary>
    /// Event argument class, used for image creation events
    /// </summary>
    public class ImageCreatedEventArgs : EventArgs
    {
        public ImageCreatedEventArgs()
            : base()
        { 
        }

        public byte[] ImageByte
        {
            get;
            set;
        }
        public string ImageType
        {
            get;
            set;
        }
        public string ImagePath
        {
            get;
            set;
        }
        public string ImageName
        {
            get;
            set;
        }
    }
}
