/*
 * Implements IdmsFileStream around a settable CDB reference. Mount and Unmount do nothing, and
 * both write methods return 0 without writing, whatever input they receive.
 */
namespace renvevex
{
    public class CDBFileIO : IdmsFileStream
    {
        private CDB moDB;

        public CDB DB
        {
            get
            {
                return this.moDB;
            }
            set
            {
                this.moDB = value;
            }
        }

        public void Mount()
        {
        }

        public void Unmount()
        {
        }

        public int WriteBinary(byte[] psBytes, int plByteCount)
        {
            return 0;
        }

        public int WriteText(string psText)
        {
            return 0;
        }
    }
}
