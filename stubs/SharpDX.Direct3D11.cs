// Stand-in for the Direct3D 11 device of SharpDX.Direct3D11, compiled only on builds other than
// Windows, where no Direct3D and no GPU are at hand. It holds just the members that App uses;
// creating the device, clearing its context's state and releasing either do nothing.
namespace SharpDX.Direct3D
{
    public enum DriverType
    {
        Hardware
    }
}

namespace SharpDX.Direct3D11
{
    using System;
    using SharpDX.Direct3D;

    public class Device : IDisposable
    {
        public Device(DriverType driverType)
        {
            ImmediateContext = new DeviceContext();
        }

        public DeviceContext ImmediateContext { get; }

        public void Dispose()
        {
        }
    }

    public class DeviceContext : IDisposable
    {
        public void ClearState()
        {
        }

        public void Dispose()
        {
        }
    }
}
