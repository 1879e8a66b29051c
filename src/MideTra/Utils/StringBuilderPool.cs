/*
 * A shared pool of StringBuilders for building texts without garbage: Allocate gives an empty one,
 * ProduceValueAndFree returns its text and takes it back.
 */
namespace MideTra.Utils
{
    using System.Collections.Generic;
    using System.Text;

    public class StringBuilderPool
    {
        public static readonly StringBuilderPool Instance = new StringBuilderPool();

        private readonly Stack<StringBuilder> _free = new Stack<StringBuilder>();

        public StringBuilder Allocate()
        {
            return _free.Count > 0 ? _free.Pop() : new StringBuilder();
        }

        public void Free(StringBuilder sb)
        {
            sb.Length = 0;
            _free.Push(sb);
        }

        public string ProduceValueAndFree(StringBuilder sb)
        {
            string value = sb.ToString();
            Free(sb);
            return value;
        }
    }

    public static class StringBuilderPoolExtensions
    {
        public static string ProduceValueAndFree(this StringBuilder sb)
        {
            return StringBuilderPool.Instance.ProduceValueAndFree(sb);
        }
    }
}
