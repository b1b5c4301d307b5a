namespace Wrap.Devices.Portos
{
    /// <summary>
    /// An answer of the Portos eKasa service: its body as <typeparamref name="T"/> and its status.
    /// </summary>
    public class PortosData<T>
    {
        public PortosData(T response, int statusCode)
        {
            Response = response;
            StatusCode = statusCode;
        }

        public T Response { get; }

        public int StatusCode { get; }
    }
}
