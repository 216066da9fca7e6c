/*
 * The background image of a storey on the plan. It uses the storey's own file bytes, shrunk to fit
 * within 4096 pixels on each side, or an embedded placeholder image when the storey has none. The
 * image is loaded lazily and cached. Its world size comes from the storey's stored underlay size,
 * or from the placeholder's pixel size, which is measured once and shared by all instances. The
 * image scales with the viewport and cannot be deleted, edited or hit.
 */
using System;
using System.Linq;
using System.Reflection;
using TalnoVo.Controls;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.VisualItems
{
    class UnderlayVI: BaseVI, IUnderlayVI
    {
        /// <summary>
        /// Neither side of the image is allowed to exceed this many pixels after resizing.
        /// </summary>
        const double MaxAndroidBitmapSize = 4096.0;

        readonly ApplicationManager _applicationManager;
        readonly Storey _storey;

        public int DataItemId => _storey.Id;

        public UnderlayVI(ApplicationManager anApplicationManager, UnitOfWorkForSmart aDataSource, Storey aStorey, IViewInfo aViewInfo) : base(aDataSource, anApplicationManager.ProjectID, aViewInfo)
        {
            _applicationManager = anApplicationManager;
            _storey = aStorey;
            if (IsTemporaryUnderlay)
            {
                // The placeholder is loaded here so that the static TempImageSize is measured
                // before WorldWidth or WorldHeight is read.
                _underlayImageBytes = SetupTempUnderlay();
            }
        }

        byte[] GetUnderlayAsByteArray()
        {
            var bytes = _storey?.OriginalFileBytes;
            if (bytes != null)
            {
                var provider = _applicationManager.DependencyServiceProvider.Get<IGraphicsProvider>();
                var imageSize = provider.GetImageSize(bytes);
                var width = imageSize.Width;
                var height = imageSize.Height;
                if (width > MaxAndroidBitmapSize || height > MaxAndroidBitmapSize)
                {
                    // Both sides are scaled by the same factor to keep the aspect ratio: 8192 by
                    // 4096 gives min(0.5, 1) = 0.5 and a result of 4096 by 2048.
                    var scale = Math.Min(MaxAndroidBitmapSize / width, MaxAndroidBitmapSize / height);
                    bytes = provider.ResizeImage(bytes, (int) Math.Floor(width * scale), (int) Math.Floor(height * scale));
                }
            }
            return bytes;
        }

        /// <summary>
        /// A null storey also counts as temporary, through the null-conditional access.
        /// </summary>
        public bool IsTemporaryUnderlay => _storey?.OriginalFileBytes == null;

        byte[] _underlayImageBytes;

        /// <summary>
        /// The first read caches the result. When the storey has no bytes, the placeholder is used
        /// instead.
        /// </summary>
        public byte[] UnderlayImageBytes => _underlayImageBytes ?? (_underlayImageBytes = GetUnderlayAsByteArray() ?? SetupTempUnderlay());

        byte [] SetupTempUnderlay()
        {                
            var bytes = ResourceReader.GetEmbeddedResourceBytes("photo.png", GetType().GetTypeInfo().Assembly);
            // The placeholder size is static, so it is measured only while it is still zero and is
            // then reused by every instance.
            if (TempImageSize.IsZero)
            {
                TempImageSize = _applicationManager.DependencyServiceProvider.Get<IGraphicsProvider>().GetImageSize(bytes);
            }

            return bytes;
        }

        static Size TempImageSize { get; set; }

        public override double WorldWidth
        {
            get
            {
                // A real underlay uses the world size stored on the storey, not the pixel size of
                // the possibly resized bytes.
                if (!IsTemporaryUnderlay)
                {
                    return _storey.UnderlayWidthWorld;
                }

                return TempImageSize.Width;
            }
            set { }
        }

        public override double WorldHeight
        {
            get
            {
                if (!IsTemporaryUnderlay)
                {
                    return _storey.UnderlayHeightWorld;
                }

                return TempImageSize.Height;
            }
            set { }
        }
        public float StrokeWidth => 1f;

        /// <summary>
        /// Unlike the room and manifold items, setting this does not reposition the view, so
        /// callers must call UpdateViewPositionAndScale afterwards.
        /// </summary>
        public Point WorldPosition { get; set; }

        public void UpdateViewPositionAndScale()
        {
            var p = ViewInfo.ToViewPoint(WorldPosition);
            ViewTranslationX = p.X - WorldWidth / 2 - ViewPositionX;
            ViewTranslationY = p.Y - WorldHeight / 2 - ViewPositionY;
            // This uses the viewport scale, so the image zooms with the plan.
            ViewScale = ViewInfo.ViewportScale;
        }

        public object DataItem => _storey;
        public void DeleteDataItem()
        {
        }

        public NavigationData GetEditPage()
        {
            return null;
        }

        public bool IsPointNearVI(Point aPoint)
        {
            return false;
        }

        public void SaveData()
        {
        }
    }
}
