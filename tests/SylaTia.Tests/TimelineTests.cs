/*
 * Tests the timeline category view models: paging of the home timeline, refresh and "more"
 * loading, the per-category photo list, failure with the server stopped, and what is cached to
 * isolated storage. Category("") is the home timeline, and Texts drops the footer entry that ends
 * each loaded list. Each test loads through InitializeData, Refresh or More and waits for IsBusy
 * to clear before it asserts.
 */
using System.Linq;
using SylaTia.Models;
using SylaTia.Services;
using SylaTia.Utils;
using SylaTia.ViewModels;
using Xunit;

namespace SylaTia.Tests
{
    public class TimelineTests : ServerTest
    {
        private static TimelineCategoryViewModel Category(string name)
        {
            return TimelineViewModel.Instance.Categories.Single(c => c.CategoryName == name);
        }

        private static string[] Texts(TimelineCategoryViewModel category)
        {
            return category.TimelineItems.Where(i => !i.IsFooter).Select(i => i.Text).ToArray();
        }

        /// <summary>
        /// Another account posts a single status, then the test user signs in and loads the home
        /// timeline.
        /// </summary>
        private static TimelineCategoryViewModel HomeWithOneStatus()
        {
            Post(TokenOf("zhou", "zhou123"), "only one");
            SignIn("lin", "lin123");
            var all = Category("");
            all.InitializeData();
            Eventually(() => !all.IsBusy);
            return all;
        }

        [Fact]
        public void TheHomeTimelinePagesNewestFirstAndRefreshBringsNewStatusesToTheTop()
        {
            var zhou = TokenOf("zhou", "zhou123");
            for (int i = 1; i <= 25; i++)
            {
                Post(zhou, "status " + i);
            }
            SignIn("lin", "lin123");
            var all = Category("");

            all.InitializeData();
            Eventually(() => !all.IsBusy);
            // One page is 20 statuses plus the footer. With 25 posted, index 0 is status 25 and
            // index 19 is status 6.
            Assert.Equal(21, all.TimelineItems.Count);
            Assert.True(all.TimelineItems.Last().IsFooter);
            Assert.Equal("status 25", all.TimelineItems[0].Text);
            Assert.Equal("status 6", all.TimelineItems[19].Text);

            Post(zhou, "status 26");
            all.Refresh();
            Eventually(() => !all.IsBusy);
            // Refresh puts the new status on top but still keeps one page: 21 entries, now status
            // 26 down to status 7.
            Assert.Equal("status 26", all.TimelineItems[0].Text);
            Assert.Equal(21, all.TimelineItems.Count);
            Assert.True(all.TimelineItems.Last().IsFooter);

            // More appends the remaining six statuses, giving all 26 newest first with one footer
            // still last.
            all.More();
            Eventually(() => !all.IsBusy);
            Assert.Equal(Enumerable.Range(1, 26).Reverse().Select(i => "status " + i), Texts(all));
            Assert.True(all.TimelineItems.Last().IsFooter);

            // A new TimelineServices reading isolated storage gets only the first page. Range(7,
            // 20) reversed runs from status 26 down to status 7, so the statuses loaded by More
            // are not in the cache.
            var cached = new TimelineServices(null, "");
            cached.LoadItemsFromIsolatedStorage();
            Assert.Equal(Enumerable.Range(7, 20).Reverse().Select(i => "status " + i), cached.Items.Where(i => !i.IsFooter).Select(i => i.Text));
        }

        [Fact]
        public void ACategoryKeepsItsOwnStatusesAndTheHomePageListsPhotos()
        {
            var zhou = TokenOf("zhou", "zhou123");
            Post(zhou, "words only");
            PostPhoto(zhou, "a photo", Jpeg(64, 48));
            SignIn("lin", "lin123");
            var photos = Category("photo");

            photos.InitializeData();
            Eventually(() => !photos.IsBusy);

            // The photo category lists only the status with an attachment. Its home-page list
            // shows that item followed by a footer.
            Assert.Equal(new[] { "a photo" }, Texts(photos));
            Assert.Equal(2, photos.TimelineItemsForHomePage.Count);
            Assert.Equal("a photo", photos.TimelineItemsForHomePage[0].Text);
            Assert.True(photos.TimelineItemsForHomePage[1].IsFooter);
        }

        [Fact]
        public void AReshareWhoseOriginalHasNoAttachmentsIsNotListedAsAPhoto()
        {
            SignIn("lin", "lin123");
            var all = Category("");

            // The item is added by hand without loading. The reshare has an empty attachment list,
            // and its reshared_status carries no attachments either.
            all.TimelineItems.Add("{\"id\":2,\"attachments\":[],\"reshared_status\":{\"id\":1}}".Deserialize<TimelineItem>());

            // The home-page list then holds exactly one entry, so the reshare is not counted among
            // the photos.
            Assert.Single(all.TimelineItemsForHomePage);
        }

        [Fact]
        public void AFailedRefreshOrMoreLeavesTheListAsItWas()
        {
            var all = HomeWithOneStatus();
            var before = all.TimelineItems.ToArray();
            // With the server stopped, both loads fail, and the list afterwards equals the earlier
            // snapshot item for item.
            StopServer();

            all.Refresh();
            Eventually(() => !all.IsBusy);
            all.More();
            Eventually(() => !all.IsBusy);

            Assert.Equal(before, all.TimelineItems);
        }

        [Fact]
        public void MoreWithNothingBelowKeepsOneFooter()
        {
            var all = HomeWithOneStatus();

            all.More();
            Eventually(() => !all.IsBusy);

            Assert.Equal(new[] { "only one" }, Texts(all));
            // A More call that finds nothing below must not add a second footer: exactly one
            // remains, at the end.
            Assert.Single(all.TimelineItems, i => i.IsFooter);
            Assert.True(all.TimelineItems.Last().IsFooter);
        }
    }
}
