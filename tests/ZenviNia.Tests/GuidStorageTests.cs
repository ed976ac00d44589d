using Xunit;
using ZenviNia.GH;

namespace ZenviNia.Tests
{
    public class GuidStorageTests
    {
        [Fact]
        public void ReusesIdsByPositionAndMinimizeDropsTheUnused()
        {
            GuidStorage store = new GuidStorage();
            System.Guid first = store.getGuid(), second = store.getGuid();
            store.mCount = 0;
            Assert.Equal(first, store.getGuid());
            store.Minimize();
            Assert.Single(store.mIds);
            Assert.Equal(1, store.mMax);
            Assert.NotEqual(first, second);
        }
    }
}
