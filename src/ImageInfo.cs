/*
 * Holds the header values of one image: size, draw offsets, data length, colour depth and a
 * compression flag, all exposed through get/set method pairs instead of properties. Setting the
 * colour depth also keeps the 16-bit flag in step with it.
 */
namespace WpfApp1
{
    class ImageInfo
    {
        private bool bo16bit;

        /// <summary>
        /// Defaults to 8, and bo16bit starts false to match, until setColorBit is called.
        /// </summary>
        private byte colorBit = 8;

        private int width;

        private int height;

        private short offsetX;

        private short offsetY;

        private int length;

        public bool wzlCompressed = true;

        public bool getbo16bit()
        {
            return bo16bit;
        }

        public byte getColorBit()
        {
            return colorBit;
        }

        public void setColorBit(byte colorBit)
        {
            // The flag is derived here so it can never disagree with colorBit; a depth of 8 or 24
            // clears it.
            bo16bit = colorBit == 16;
            this.colorBit = colorBit;
        }

        public int getLength()
        {
            return length;
        }

        public void setLength(int length)
        {
            this.length = length;
        }

        public int getWidth()
        {
            return width;
        }

        public void setWidth(int width)
        {
            this.width = width;
        }

        public int getHeight()
        {
            return height;
        }

        public void setHeight(int height)
        {
            this.height = height;
        }

        public short getOffsetX()
        {
            return offsetX;
        }

        public void setOffsetX(short offX)
        {
            offsetX = offX;
        }

        public short getOffsetY()
        {
            return offsetY;
        }

        public void setOffsetY(short offY)
        {
            offsetY = offY;
        }
    }
}
