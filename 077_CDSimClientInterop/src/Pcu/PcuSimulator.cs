using CDSimClient.Interop.Geometry;
using CDSimClient.Interop.Interfaces;

using Lennox.LibYuvSharp;

using ZenteRix.Api.Core.System;

using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace CDSimClient.Interop.Pcu;

/// <summary>
/// Wraps one native simulator instance; the handle is created during field initialisation, so
/// IsValid is false from construction onward if creation failed.
/// </summary>
internal sealed class PcuSimulator(string setupPath, PcuDashInfo pcuDash) : DisposableBase, IPcuSimulator
{
    #region IPcuSimulator
    public bool IsStarted { get; private set; }

    public bool IsValid => simulatorPointer != IntPtr.Zero;

    public string? LastErrorMessage
    {
        get
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(PcuSimulator));
            }

            // An invalid or stopped simulator reports no error rather than querying the native
            // side.
            if (!this.IsValid || !this.IsStarted)
            {
                return String.Empty;
            }

            var textPointer = NativeMethods.CdscSimErrorText(simulatorPointer);
            return textPointer == IntPtr.Zero
                ? String.Empty
                : Marshal.PtrToStringAnsi(textPointer);
        }
    }

    /// <summary>
    /// Returns true only when the native poll returns zero; an invalid or stopped simulator always
    /// yields false.
    /// </summary>
    public bool Poll(uint deadlineMs = 20)
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException(nameof(PcuSimulator));
        }

        return !this.IsValid || !this.IsStarted
            ? false
            : NativeMethods.CdscSimPoll(simulatorPointer, deadlineMs) == 0;
    }

    public void Render(IGraphicsDetails graphicsDetails,
                       string errorMessage,
                       uint shiftLightsBits,
                       PcuDashInfo pcuDashInfo)
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException(nameof(PcuSimulator));
        }

        var (width, height) = graphicsDetails.ClientExtents;
        var (newHorizontalAlignment, newVerticalAlignment) = graphicsDetails.Alignment;
        // Extents are updated before the error check so the layout tracks the window even while
        // only an error is shown.
        var clientWindowChanged = pcuAdditionalGraphics.UpdateExtents(new(width, height),
                                                                      newHorizontalAlignment,
                                                                      newVerticalAlignment,
                                                                      pcuDashInfo.DrawShiftLights);

        // Note that the error message rendering is explicitly independent of a valid simulator etc.
        if (!String.IsNullOrEmpty(errorMessage))
        {
            pcuAdditionalGraphics.DrawErrorMessage(graphicsDetails.Graphics, errorMessage);
            return;
        }

        if (!this.IsValid || !this.IsStarted)
        {
            return;
        }

        // A non-zero address means the caller exposes raw pixel memory, so the frame is written
        // straight into it; otherwise a managed bitmap is filled and drawn.
        var (graphicsBitmapStartAddress, stride) = graphicsDetails.Bitmap;
        var destWindow = pcuAdditionalGraphics.Frame;
        if (graphicsBitmapStartAddress != IntPtr.Zero)
        {
            if (clientWindowChanged)
            {
                // When changing the client window size, we need to clear the graphics area
                // for whatever will be exposed because we're directly poking the graphics bitmap
                // data.  We can't use the current window because that may go outside the extents
                // of the graphics we've just been given; hence using the newly-requested extents.
                unsafe
                {
                    // Clears the whole new client area to zero (transparent black) so pixels from
                    // the old layout don't remain outside the new frame.
                    LibYuv.ARGBRect((byte*)graphicsBitmapStartAddress, stride, 0, 0, width, height, 0);
                }
            }

            // A false return means no frame was available or its format was unsupported, so shift
            // lights are skipped for this call.
            if (!CopyFrameToBitmap(graphicsBitmapStartAddress, stride, destWindow))
                return;
        }
        else
        {
            if (clientWindowChanged)
            {
                // When changing the client window size, we need to clear the graphics area
                // for whatever will be exposed.
                graphicsDetails.Graphics.Clear(Color.Transparent);
            }

            if (!CopyFrameToBitmap(destWindow.Width, destWindow.Height))
                return;

            // Draw into the graphics at the position we've picked within it
            graphicsDetails.Graphics.DrawImageUnscaled(bitmap, destWindow.Left, destWindow.Top);
        }

        if (pcuDashInfo.DrawShiftLights)
        {
            pcuAdditionalGraphics.DrawShiftLights(graphicsDetails.Graphics, shiftLightsBits);
        }
    }

    public void SendCanMessage(byte port, uint id, ulong data, byte dlc)
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException(nameof(PcuSimulator));
        }

        if (!this.IsValid || !this.IsStarted)
        {
            return;
        }

        NativeMethods.cdsc_msg_can message = new()
        {
            port = port,
            arbid = id,
            data = data,
            dlc = dlc
        };

        // The unmanaged CAN buffer is allocated once and reused; when it already holds a
        // structure, StructureToPtr is told to release the old contents first.
        var weHadABuffer = canMessageBuffer != IntPtr.Zero;
        if (!weHadABuffer)
        {
            canMessageBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(message));
        }
        Marshal.StructureToPtr(message, canMessageBuffer, weHadABuffer);

        // This needs to work, and there's nothing sensible we can do if it doesn't,
        // so we just ignore the result.
        WriteMessage((uint)NativeMethods.cdsc_sim_msg_type.CDSC_SIM_MSG_TO_SIM_CAN, canMessageBuffer);
    }

    public void Start()
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException(nameof(PcuSimulator));
        }

        if (!this.IsValid || this.IsStarted)
        {
            return;
        }
        // IsStarted becomes true only on a zero native result, so a failed start leaves the object
        // stopped and Start can be retried.
        IsStarted = NativeMethods.CdscSimStart(simulatorPointer) == 0;
    }

    public void Stop(uint timeoutMs = 1000)
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException(nameof(PcuSimulator));
        }

        if (!this.IsValid || !this.IsStarted)
        {
            return;
        }

        // If the native stop fails or times out, IsStarted stays true and later calls still treat
        // the simulator as running.
        if (NativeMethods.CdscSimStop(simulatorPointer, timeoutMs) == 0)
        {
            IsStarted = false;
        }
    }

    public bool WasFrameUpdated()
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException(nameof(PcuSimulator));
        }

        // The native call compares against the counter last recorded by CdscSimLockFrame; the
        // value 1 means a newer frame exists.
        return !this.IsValid || !this.IsStarted
            ? false
            : NativeMethods.CdscSimFrameWasUpdated(simulatorPointer, frameCounter) == 1;
    }

    #endregion IPcuSimulator

    private readonly IPcuAdditionalGraphics pcuAdditionalGraphics = PcuSimulatorFactory.Instance.CreateAdditionalGraphics();
    private readonly IntPtr simulatorPointer = NativeMethods.CdscSimCreate(new NativeMethods.cdsc_init_opt()
    {
        host_path = pcuDash.SimulatorHostPath,
        sim_path = pcuDash.PCUSimulatorFirmwarePath,
        setup_path = setupPath
    });
    private Bitmap? bitmap;
    private IntPtr canMessageBuffer;
    /// <summary>
    /// Starts at UInt32.MaxValue so the first comparison with the native counter differs from
    /// whatever that counter holds at start.
    /// </summary>
    private uint frameCounter = UInt32.MaxValue;
    private IntPtr messageBuffer;

    protected override void OnDisposeManagedResources()
    {
        bitmap?.Dispose();
        pcuAdditionalGraphics.Dispose();
    }

    protected override void OnDisposeUnmanagedResources()
    {
        // The native destroy call is made whenever a simulator handle exists.
        if (this.IsValid)
        {
            NativeMethods.CdscSimDestroy(simulatorPointer);
        }

        if (messageBuffer != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(messageBuffer);
        }

        if (canMessageBuffer != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(canMessageBuffer);
        }
    }

    /// <summary>
    /// Fills the managed bitmap, replacing it whenever the destination size changes; the bits are
    /// unlocked in the finally block even if the copy throws.
    /// </summary>
    private bool CopyFrameToBitmap(int destWidth, int destHeight)
    {
        BitmapData? bitmapData = null;
        try
        {
            // If the frame size or the window size has changed, load a new bitmap
            if (bitmap is null || bitmap.Width != destWidth || bitmap.Height != destHeight)
            {
                bitmap?.Dispose();
                bitmap = new Bitmap(destWidth, destHeight, PixelFormat.Format32bppArgb);
            }

            // Lock the bits for writing
            Rectangle d = new(0, 0, bitmap.Width, bitmap.Height);
            bitmapData = bitmap.LockBits(d, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            return CopyFrameToBitmap(bitmapData.Scan0, bitmapData.Stride, destWidth, destHeight);
        }
        finally
        {
            if (bitmapData is not null)
            {
                bitmap!.UnlockBits(bitmapData);
            }
        }
    }

    /// <summary>
    /// Writes the frame into the caller's bitmap at destWindow; rows above Top are skipped by
    /// moving the start address Top * stride bytes down.
    /// </summary>
    private bool CopyFrameToBitmap(IntPtr graphicsBitmapStartAddress, int stride, Rectangle destWindow)
    {
        IntPtr rowStartAddress = graphicsBitmapStartAddress;
        if (destWindow.Top > 0)
        {
            rowStartAddress += (destWindow.Top * stride);
        }

        // We're going to write the frame into the middle of the graphics.  The margins
        // to the left and right of it are left with transparent pixels.
        if (!CopyFrameToBitmap(rowStartAddress, stride, destWindow.Width, destWindow.Height))
            return false;

        if (destWindow.Left > 0)
        {
            // We need to move the pixels to the right.  These aren't aligned on word size
            // boundaries, so we have to use memmove.  We move them as a group to the right
            // hand side, then clear out the left hand side.
            var linePixelPointer = rowStartAddress;
            // Example: Left = 10 with 4-byte ARGB pixels shifts every row 40 bytes to the right.
            var byteDisplacement = (destWindow.Left * NativeMethods.PixelARGBByteSize);
            var byteCount = (uint)(destWindow.Width * NativeMethods.PixelARGBByteSize);

            for (var y = 0; y < destWindow.Height; y++,
                                                   linePixelPointer += stride)
            {
                // memmove is used because the source and destination ranges overlap within a row.
                NativeMethods.memmove(linePixelPointer + byteDisplacement, linePixelPointer, byteCount);
            }

            unsafe
            {
                // After the shift, the first Left columns still hold stale frame pixels and are
                // cleared to zero.
                LibYuv.ARGBRect((byte*)rowStartAddress, stride, 0, 0, destWindow.Left, destWindow.Height, 0);
            }
        }

        return true;
    }

    /// <summary>
    /// Scales the current frame into any ARGB destination; the frame is always released in the
    /// finally block, even after a format failure or a throw.
    /// </summary>
    private bool CopyFrameToBitmap(IntPtr bitmapStartAddress, int stride, int destWidth, int destHeight)
    {
        // This gets the right pointer for the frame, and updates frame counter
        var frameBufferStartAddress = NativeMethods.CdscSimLockFrame(simulatorPointer, ref frameCounter);
        if (frameBufferStartAddress == IntPtr.Zero)
        {
            return false;
        }

        try
        {
            var frame = Marshal.PtrToStructure<NativeMethods.cdsc_frame>(frameBufferStartAddress);
            // The pixel data starts inside the native frame structure at the offset of its pixels
            // field, not at a separate pointer.
            var frameBitmapAddressOffset = Marshal.OffsetOf<NativeMethods.cdsc_frame>(nameof(NativeMethods.cdsc_frame.pixels));
            var framePixelsStartAddress = IntPtr.Add(frameBufferStartAddress, frameBitmapAddressOffset.ToInt32());

            // We can do this with libyuv to eliminate the need to resize / stretch on the Direct2D side
            if (frame.bpp == NativeMethods.PixelARGBBitSize)
            {
                // Straight ARGB copy, scaled with box filtering
                unsafe
                {
                    // Note that in the sim, no ARGB copy conversion should be required, as we're always at that at Direct3D
                    // / libyuv, and the RGB->BGR conversion isn't performed in the sim.
                    LibYuv.ARGBScale((byte*)framePixelsStartAddress,
                                     (int)frame.stride,
                                     (int)frame.width,
                                     (int)frame.height,
                                     (byte*)bitmapStartAddress,
                                     stride,
                                     destWidth,
                                     destHeight,
                                     FilterMode.Box);
                }

            }
            else if (frame.bpp == NativeMethods.PixelRGBBitSize)
            {
                throw new NotImplementedException("Use temporary bitmap and LibYuv.RGB24ToARGB first if needed in future.");
            }
            else
            {
                return false;
            }

            return true;
        }
        finally
        {
            // Update frame counter, unlock and allow the next frame to be drawn
            NativeMethods.CdscSimReleaseFrame(simulatorPointer);
        }
    }

    /// <summary>
    /// Uses a reused unmanaged envelope in the same way as the CAN buffer; the envelope only points
    /// at the payload, so the payload buffer must still be alive at this call.
    /// </summary>
    private void WriteMessage(uint id, IntPtr data)
    {
        NativeMethods.cdsc_msg message = new()
        {
            id = id,
            data = data
        };

        var weHadABuffer = messageBuffer != IntPtr.Zero;
        if (!weHadABuffer)
        {
            messageBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(message));
        }
        Marshal.StructureToPtr(message, messageBuffer, weHadABuffer);
        NativeMethods.CdscSimWriteMsg(simulatorPointer, messageBuffer);
    }
}
