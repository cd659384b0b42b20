using Newtonsoft.Json;

namespace AccessControl.Models
{
    /// <summary>
    /// A reply that carries one value. GET /version answers with it, and the hardware service reads
    /// that value under the name "Version".
    /// </summary>
    public class ValueResponse<T>
    {
        public ValueResponse(T value)
        {
            Value = value;
        }

        [JsonProperty("Version")]
        public T Value { get; set; }
    }
}
