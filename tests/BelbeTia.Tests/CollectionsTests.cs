using BelbeTia.Core.Collections;
using Xunit;

namespace BelbeTia.Tests
{
    public class CollectionsTests
    {
        [Fact]
        public void FixedQueueKeepsItsSize()
        {
            var q = new FixedQueue(2);
            q.Enqueue(1); q.Enqueue(2); q.Enqueue(3);
            Assert.Equal(new object[] { 2, 3 }, q.ToArray());
        }
    }
}
