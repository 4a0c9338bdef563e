// Stand-in for HiFramework's ICircularBuffer<T>, named only by src/HiSocket/ITcpSocket.cs (no member is called).
namespace HiFramework
{
    public interface ICircularBuffer<T>
    {
    }
}
