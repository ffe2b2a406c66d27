namespace WpfApp1.tools
{
    /// <summary>
    /// A picture as 24-bit BGR rows, top row first, each row padded to a multiple of 4 bytes.
    /// </summary>
    class Texture
    {
        private readonly byte[] rgbs;

        public Texture(byte[] rgbs)
        {
            this.rgbs = rgbs;
        }

        public byte[] getRGBs()
        {
            return rgbs;
        }
    }
}
