/*
 * Holds one page of items together with the page counts that paging controls need. The page
 * numbers are zero-based. One constructor trusts the total given by the caller and stores the
 * items as given. The other counts the full sequence and cuts out the page itself, and this second
 * path is the one ToPagedList uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaLor.Helper
{
    public class PagedList<T>
    {
        public IEnumerable<T> Items { get; set; }
        public int PageCount { get; set; }
        public int TotalItemCount { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        /// <summary>
        /// Because page numbers start at 0, page 0 has no previous page.
        /// </summary>
        public bool HasPreviousPage => PageNumber > 0;
        public bool HasNextPage => PageNumber < PageCount - 1;

        public PagedList()
        {
        }

        /// <summary>
        /// items is stored as given as the page's items. TotalItemCount is taken on trust from the
        /// caller, and PageCount is worked out from it.
        /// </summary>
        public PagedList(IEnumerable<T> items, int pageNumber, int pageSize, int totalItemCount)
        {
            if (pageNumber < 0)
                throw new ArgumentOutOfRangeException(nameof(pageNumber), pageNumber, "PageNumber cannot be below 0.");

            if (pageSize < 1)
                throw new ArgumentOutOfRangeException(nameof(pageSize), pageSize, "PageSize cannot be less than 1.");

            TotalItemCount = totalItemCount;
            PageSize = pageSize;
            PageNumber = pageNumber;
            // The page count is rounded up. For example, 25 items with a page size of 10 gives 3
            // pages, so page 2 is the last and HasNextPage is false there. A total of 0 gives 0
            // pages.
            PageCount = TotalItemCount > 0 ? (int)Math.Ceiling((double)TotalItemCount / PageSize) : 0;
            Items = items;
        }

        public PagedList(IEnumerable<T> items, int pageNumber, int pageSize)
        {
            if (pageNumber < 0)
                throw new ArgumentOutOfRangeException(nameof(pageNumber), pageNumber, "PageNumber cannot be below 0.");


            if (pageSize < 1)
                throw new ArgumentOutOfRangeException(nameof(pageSize), pageSize, "PageSize cannot be less than 1.");

            TotalItemCount = items?.Count() ?? 0;
            PageSize = pageSize;
            PageNumber = pageNumber;
            PageCount = TotalItemCount > 0 ? (int)Math.Ceiling((double)TotalItemCount / PageSize) : 0;
            // Skip and Take select the page from the full sequence. Page 2 of 25 items at 10 per
            // page holds items 20 to 24, which is 5 items. ToList materialises the page.
            Items = items.Skip(pageNumber * pageSize).Take(pageSize).ToList();
        }

    }
    public static class PagedListExtensions
    {
        public static PagedList<T> ToPagedList<T>(this IEnumerable<T> superset, int pageNumber, int pageSize)
        {
            return new PagedList<T>(superset, pageNumber, pageSize);
        }
    }
}
