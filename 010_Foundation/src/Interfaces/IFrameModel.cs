/*
 * Disposable, resizable frame that exposes an image handle and a read-only opacity.
 */
using System;
using Foundation;

namespace Foundation.Interfaces
{
    public interface IFrameModel : IResizableModel, IDisposable
    {
        int ImageHandle { get; set; }
        double Opacity { get; }
    }
}
