/*
 * Holds the resource columns of one Scheduler, keyed by each column's Text. It keeps each column's
 * back-reference to this collection in step with membership: the reference is set after a column
 * is inserted and cleared before it is deleted.
 */
namespace PrivoTra.Web.Schedulers {
    using System.Web.UI;
    using Core;
#pragma warning disable 1591
    [ParseChildren(false)]
    public class ResourceColumnCollection: KeyedObjectCollection<string, ResourceColumn> {
        internal readonly Scheduler scheduler;
        internal ResourceColumnCollection(Scheduler scheduler) {
            this.scheduler = scheduler;
        }
        protected override string GetItemKey(ResourceColumn item) {
            return item.Text;
        }
        protected override void OnInserted(int index, ResourceColumn item) {
            item.collection = this;
            base.OnInserted(index, item);
        }
        protected override void OnDeleting(int index, ResourceColumn item) {
            item.collection = null;
            base.OnDeleting(index, item);
        }
    }
#pragma warning restore 1591

}
