public partial class PayloadPathfinder
{
    private partial class PriorityQueue<T>
    {
        /// <summary>
        /// Removes and returns the smallest item: the last item takes the root's place and sifts
        /// down while a child is smaller.
        /// </summary>
        public T Dequeue()
        {
            T top = data[0];
            int lastIndex = data.Count - 1;
            data[0] = data[lastIndex];
            data.RemoveAt(lastIndex);

            int parentIndex = 0;
            while (true)
            {
                int smallest = parentIndex;
                int left = 2 * parentIndex + 1;
                int right = left + 1;
                if (left < data.Count && data[left].CompareTo(data[smallest]) < 0) smallest = left;
                if (right < data.Count && data[right].CompareTo(data[smallest]) < 0) smallest = right;
                if (smallest == parentIndex) break;

                (data[parentIndex], data[smallest]) = (data[smallest], data[parentIndex]);
                parentIndex = smallest;
            }
            return top;
        }
    }
}
