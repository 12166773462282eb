/*
 * Reports the success or failure of a PLC operation with a message and detail, and the generic
 * form adds typed data. Results start as successful, and the copying constructor and SetValue take
 * status fields from another result.
 */
namespace Curtain.Net.Sockets.PLC
{
    /// <summary>
    /// PLC配置结果集
    /// </summary>
    public class PLCResult
    {
        /// <summary>
        /// Defaults to true, so a result built without a source reports success until set
        /// otherwise.
        /// </summary>
        public bool Successed { get; set; } = true;

        public string Message { get; set; }
        public string MessageDetail { get; set; }

        public PLCResult()
        {

        }

        public PLCResult(PLCResult result)
        {
            // A null source leaves the defaults: success true and null messages.
            if (result==null)
            {
                return;
            }
            this.Successed = result.Successed;
            Message = result.Message;
            this.MessageDetail = result.MessageDetail;
        }

        public void SetValue(PLCResult result)
        {
            if (result == null)
            {
                return;
            }
            // Copies status and messages only; Data in a generic result is left as it was.
            this.Successed = result.Successed;
            Message = result.Message;
            this.MessageDetail = result.MessageDetail;
        }

        public override string ToString()
        {
            return $"PLCResult[{Successed}][{Message}]";
        }
    }

    public class PLCResult<T> : PLCResult
    {
        public T Data { get; set; }

        public PLCResult()
        {

        }

        public PLCResult(PLCResult result) : base(result)
        {

        }

        public PLCResult(T data)
        {
            this.Data = data;
        }
        public PLCResult(PLCResult result,T data):base(result)
        {
            this.Data = data;
        }

        public override string ToString()
        {
            // Shows Data when successful and Message otherwise; a null Data prints as empty text.
            return $"PLCResult[{Successed}][{((Successed) ?Data?.ToString():Message)}]";
        }
    }
}
