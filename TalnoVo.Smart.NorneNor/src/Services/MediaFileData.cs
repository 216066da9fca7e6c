/*
 * Holds an image's file path together with its bytes, both set once by the constructor.
 */
namespace TalnoVo.Smart.NorneNor.Services
{
    internal class MediaFileData
    {
        public MediaFileData(string aImagePath, byte[] aImageBytes)
        {
            ImagePath = aImagePath;
            ImageBytes = aImageBytes;
        }

        public string ImagePath { get; }

        public byte[] ImageBytes { get; }
    }
}
