/*
 * A generic data-access layer over Entity Framework Core that runs insert, update, delete, count,
 * existence, min/max and paged reads against any entity set of a DbContext. The instance methods
 * use the context given to the constructor. The static overloads take the context on each call and
 * otherwise repeat the same logic. Each write ends in its own SaveChanges, so it returns true when
 * at least one row was written. Because a context saves everything it tracks, one write also
 * persists any changes still pending from earlier calls on that context. Reads default to
 * AsNoTracking. Passing false returns tracked entities, whose later edits the next write will
 * save.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SollaLor.DAL
{
    public class DALModel
    {
        /// <summary>
        /// Shared by every instance method. Entities loaded as tracked through it stay tracked
        /// across calls until the context is disposed.
        /// </summary>
        private DbContext context;
        public DALModel(DbContext context)
        {
            this.context = context;

        }
        /// <summary>
        /// Insert
        /// </summary>
        public bool Add<T>(T t) where T : class
        {
            // Add marks the entity as Added, and SaveChanges returns the number of rows it wrote,
            // so a successful single insert gives true.
            context.Set<T>().Add(t);
            return context.SaveChanges() > 0;
        }

        /// <summary>
        /// InsertRange
        /// </summary>
        public bool AddRange<T>(List<T> t) where T : class
        {
            // An empty list returns true without reaching the database. A null list makes Any
            // throw ArgumentNullException.
            if (!t.Any()) return true;
            context.Set<T>().AddRange(t);
            return context.SaveChanges() > 0;
        }

        public bool Update<T>(T t) where T : class
        {
            // Update attaches the given instance and marks it modified, so its column values are
            // written from this object as a whole.
            context.Set<T>().Update(t);
            return context.SaveChanges() > 0;
        }

        public bool Delete<T>(T t) where T : class
        {

            // Remove marks the entity Deleted, attaching it first if the context does not track it
            // yet.
            context.Set<T>().Remove(t);

            return context.SaveChanges() > 0;
        }

        public bool Update<T>(T updated, Expression<Func<T, bool>> conditionByKey) where T : class
        {
            // A missing condition returns false before any query runs.
            if (conditionByKey == null) return false;

            // The matched row is loaded as a tracked entity so that SetValues below can compare
            // against it.
            var existing = context.Set<T>().FirstOrDefault(conditionByKey);

            // A null updated is only checked after the lookup query has already run.
            if (updated == null || existing == null) return false;

            // SetValues copies updated's property values onto existing by name and marks only
            // differing properties modified. If every value already matches, SaveChanges writes 0
            // rows and the method returns false.
            context.Entry(existing).CurrentValues.SetValues(updated);

            return context.SaveChanges() > 0;
        }
        public bool UpdateRange<T>(Expression<Func<T, bool>> conditionByKey, Action<T> actionUpdate) where T : class
        {
            // Every matching row is loaded into memory as a tracked entity before any change is
            // made.
            var set = context.Set<T>().Where(conditionByKey).ToList();

            if (set.Any())
            {
                // The action mutates each loaded entity in place. The following Update then marks
                // each whole entity modified, not only the properties the action touched.
                set.ForEach(actionUpdate);
                foreach (var item in set)
                {
                    context.Set<T>().Update(item);
                }
                // All matched entities are saved together in one SaveChanges call.
                return context.SaveChanges() > 0;
            }
            else
                return context.SaveChanges() > 0;
        }
        public bool Delete<T>(Expression<Func<T, bool>> conditionByKey) where T : class
        {
            // Only the first match is deleted. With no match, nothing is saved and the result is
            // false.
            var obj = context.Set<T>().FirstOrDefault(conditionByKey);
            if (obj != null)
            {
                context.Set<T>().Remove(obj);
                return context.SaveChanges() > 0;
            }
            return false;
        }

        public bool DeleteRange<T>(Expression<Func<T, bool>> conditionByKey) where T : class
        {
            // objs is a deferred query. Any runs it once to test for rows, and RemoveRange
            // enumerates it again to load the entities it marks Deleted.
            var objs = context.Set<T>().Where(conditionByKey);
            if (objs.Any())
            {
                context.Set<T>().RemoveRange(objs);
                return context.SaveChanges() > 0;
            }
            return false;
        }

        public int Count<T>(Expression<Func<T, bool>> match = null) where T : class
        {
            // A null match counts the whole table.
            return (match != null) ? context.Set<T>().Where(match).Count() : context.Set<T>().Count();
        }

        public T Get<T>(Expression<Func<T, bool>> condition, bool asNoTracking = true) where T : class
        {
            // Returns the first match or null. The default no-tracking mode means edits to the
            // result are not saved unless it is passed to Update.
            if (asNoTracking)
                return context.Set<T>().AsNoTracking().FirstOrDefault(condition);
            else
                return context.Set<T>().FirstOrDefault(condition);
        }

        /// <summary>
        /// A null match loads the whole table into a list.
        /// </summary>
        public List<T> GetAll<T>(Expression<Func<T, bool>> match = null, bool asNoTracking = true) where T : class
        {
            if (asNoTracking)
                return match != null ? context.Set<T>().AsNoTracking().Where(match).ToList() : context.Set<T>().AsNoTracking().ToList();
            else
                return match != null ? context.Set<T>().Where(match).ToList() : context.Set<T>().ToList();
        }

        public bool Any<T>(Expression<Func<T, bool>> match = null) where T : class
        {
            // A null match tests whether the table has any row at all.
            return (match != null) ? context.Set<T>().Any(match) : context.Set<T>().Any();
        }
        public TMember GetMax<T, TMember>(Expression<Func<T, bool>> condition, Expression<Func<T, TMember>> predicate) where T : class
        {
            // A null condition takes the maximum over the whole table. On an empty set, a
            // non-nullable TMember throws InvalidOperationException, while a nullable one gives
            // null.
            return condition != null ? context.Set<T>().Where(condition).Max(predicate) : context.Set<T>().Max(predicate);
        }
        public TMember GetMin<T, TMember>(Expression<Func<T, bool>> condition, Expression<Func<T, TMember>> predicate) where T : class
        {
            // Same rules as GetMax, with the minimum instead.
            return condition != null ? context.Set<T>().Where(condition).Min(predicate) : context.Set<T>().Min(predicate);
        }

        public List<T> Paging<T, TSort>(Expression<Func<T, bool>> condition, int pageIndex, int pageSize,
            Expression<Func<T, TSort>> predicate, bool asNoTracking = true) where T : class
        {
            // pageIndex is zero-based. For pageIndex 2 and pageSize 10, Skip(20) and Take(10)
            // return the 21st to 30th rows in ascending sort order. A page past the end returns an
            // empty list.
            if (asNoTracking)
                return condition != null ? context.Set<T>().AsNoTracking().Where(condition).OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList() : context.Set<T>().AsNoTracking().OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList();
            else
                return condition != null ? context.Set<T>().Where(condition).OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList() : context.Set<T>().OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList();
        }

        public List<T> Paging<T, TSort>(Expression<Func<T, bool>> condition, int pageIndex, int pageSize,
            Expression<Func<T, TSort>> predicate, out int totalCount, bool asNoTracking = true) where T : class
        {
            // totalCount counts every row matching the condition, ignoring the page. It runs as a
            // query separate from the page query that follows.
            totalCount = condition != null ? context.Set<T>().Where(condition).Count() : context.Set<T>().Count();
            if (asNoTracking)
                return condition != null ? context.Set<T>().AsNoTracking().Where(condition).OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList() : context.Set<T>().AsNoTracking().OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList();

            else
                return condition != null ? context.Set<T>().Where(condition).OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList() : context.Set<T>().OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList();

        }

        public List<T> PagingDesc<T, TSort>(Expression<Func<T, bool>> condition, int pageIndex, int pageSize,
            Expression<Func<T, TSort>> predicate, out int totalCount, bool asNoTracking = true) where T : class
        {
            // Same as the counting Paging overload, except the rows are sorted descending by the
            // key.
            totalCount = condition != null ? context.Set<T>().Where(condition).Count() : context.Set<T>().Count();
            if (asNoTracking)
                return condition != null ? context.Set<T>().AsNoTracking().Where(condition).OrderByDescending(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList() : context.Set<T>().AsNoTracking().OrderByDescending(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList();

            else
                return condition != null ? context.Set<T>().Where(condition).OrderByDescending(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList() : context.Set<T>().OrderByDescending(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList();
        }













        /// <summary>
        /// Insert
        /// </summary>
        public static bool Add<T>(DbContext context, T t) where T : class
        {
            // Same as the instance Add, but on the context passed in.
            context.Set<T>().Add(t);
            return context.SaveChanges() > 0;
        }

        /// <summary>
        /// InsertRange
        /// </summary>
        public static bool AddRange<T>(DbContext context,List<T> t) where T : class
        {
            // Unlike the instance AddRange, this has no empty-list shortcut. An empty list goes
            // straight to SaveChanges, which gives true only if other pending changes were saved.
            context.Set<T>().AddRange(t);
            return context.SaveChanges() > 0;
        }

        public static bool Update<T>(DbContext context, T t) where T : class
        {
            // Same as the instance Update on the given context.
            context.Set<T>().Update(t);
            return context.SaveChanges() > 0;
        }

        public static bool Delete<T>(DbContext context, T t) where T : class
        {

            // Same as the instance Delete on the given context.
            context.Set<T>().Remove(t);

            return context.SaveChanges() > 0;
        }

        /// <summary>
        /// Same as the instance keyed Update: the lookup, then SetValues, then false when nothing
        /// differs.
        /// </summary>
        public static bool Update<T>(DbContext context, T updated, Expression<Func<T, bool>> conditionByKey) where T : class
        {
            if (conditionByKey == null) return false;

            var existing = context.Set<T>().FirstOrDefault(conditionByKey);

            if (updated == null || existing == null) return false;

            context.Entry(existing).CurrentValues.SetValues(updated);

            return context.SaveChanges() > 0;
        }
        /// <summary>
        /// Same as the instance UpdateRange, including the SaveChanges call when nothing matches.
        /// </summary>
        public static bool UpdateRange<T>(DbContext context, Expression<Func<T, bool>> conditionByKey, Action<T> actionUpdate) where T : class
        {
            var set = context.Set<T>().Where(conditionByKey).ToList();

            if (set.Any())
            {
                set.ForEach(actionUpdate);
                foreach (var item in set)
                {
                    context.Set<T>().Update(item);
                }
                return context.SaveChanges() > 0;
            }
            else
                return context.SaveChanges() > 0;
        }
        public static bool Delete<T>(DbContext context, Expression<Func<T, bool>> conditionByKey) where T : class
        {
            // Deletes only the first match, and returns false without saving when nothing matches.
            var obj = context.Set<T>().FirstOrDefault(conditionByKey);
            if (obj != null)
            {
                context.Set<T>().Remove(obj);
                return context.SaveChanges() > 0;
            }
            return false;
        }

        public static bool DeleteRange<T>(DbContext context, Expression<Func<T, bool>> conditionByKey) where T : class
        {
            // Same deferred query as the instance DeleteRange, evaluated once by Any and again by
            // RemoveRange.
            var objs = context.Set<T>().Where(conditionByKey);
            if (objs.Any())
            {
                context.Set<T>().RemoveRange(objs);
                return context.SaveChanges() > 0;
            }
            return false;
        }

        /// <summary>
        /// Same as the instance Count on the given context.
        /// </summary>
        public static int Count<T>(DbContext context, Expression<Func<T, bool>> match = null) where T : class
        {
            return (match != null) ? context.Set<T>().Where(match).Count() : context.Set<T>().Count();
        }

        /// <summary>
        /// Same as the instance Get on the given context.
        /// </summary>
        public static T Get<T>(DbContext context, Expression<Func<T, bool>> condition, bool asNoTracking = true) where T : class
        {
            if (asNoTracking)
                return context.Set<T>().AsNoTracking().FirstOrDefault(condition);
            else
                return context.Set<T>().FirstOrDefault(condition);
        }

        /// <summary>
        /// Same as the instance GetAll on the given context.
        /// </summary>
        public static List<T> GetAll<T>(DbContext context, Expression<Func<T, bool>> match = null, bool asNoTracking = true) where T : class
        {
            if (asNoTracking)
                return match != null ? context.Set<T>().AsNoTracking().Where(match).ToList() : context.Set<T>().AsNoTracking().ToList();
            else
                return match != null ? context.Set<T>().Where(match).ToList() : context.Set<T>().ToList();
        }

        /// <summary>
        /// Same as the instance Any on the given context.
        /// </summary>
        public static bool Any<T>(DbContext context, Expression<Func<T, bool>> match = null) where T : class
        {
            return (match != null) ? context.Set<T>().Any(match) : context.Set<T>().Any();
        }
        /// <summary>
        /// Same empty-set behaviour as the instance GetMax.
        /// </summary>
        public static TMember GetMax<T, TMember>(DbContext context, Expression<Func<T, bool>> condition, Expression<Func<T, TMember>> predicate) where T : class
        {
            return condition != null ? context.Set<T>().Where(condition).Max(predicate) : context.Set<T>().Max(predicate);
        }
        /// <summary>
        /// Same empty-set behaviour as the instance GetMin.
        /// </summary>
        public static TMember GetMin<T, TMember>(DbContext context, Expression<Func<T, bool>> condition, Expression<Func<T, TMember>> predicate) where T : class
        {
            return condition != null ? context.Set<T>().Where(condition).Min(predicate) : context.Set<T>().Min(predicate);
        }

        /// <summary>
        /// Same zero-based paging as the instance overload.
        /// </summary>
        public static List<T> Paging<T, TSort>(DbContext context, Expression<Func<T, bool>> condition, int pageIndex, int pageSize,
            Expression<Func<T, TSort>> predicate, bool asNoTracking = true) where T : class
        {
            if (asNoTracking)
                return condition != null ? context.Set<T>().AsNoTracking().Where(condition).OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList() : context.Set<T>().AsNoTracking().OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList();
            else
                return condition != null ? context.Set<T>().Where(condition).OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList() : context.Set<T>().OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList();
        }

        public static List<T> Paging<T, TSort>(DbContext context, Expression<Func<T, bool>> condition, int pageIndex, int pageSize,
            Expression<Func<T, TSort>> predicate, out int totalCount) where T : class
        {
            // This overload has no asNoTracking parameter, so the page it returns is always
            // tracked by the context.
            totalCount = condition != null ? context.Set<T>().Where(condition).Count() : context.Set<T>().Count();
            return condition != null ? context.Set<T>().Where(condition).OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList() : context.Set<T>().OrderBy(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList();

        }

        public static List<T> PagingDesc<T, TSort>(DbContext context, Expression<Func<T, bool>> condition, int pageIndex, int pageSize,
            Expression<Func<T, TSort>> predicate, out int totalCount) where T : class
        {
            // Descending twin of the overload above, and its rows are also always tracked.
            totalCount = condition != null ? context.Set<T>().Where(condition).Count() : context.Set<T>().Count();
            return condition != null ? context.Set<T>().Where(condition).OrderByDescending(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList() : context.Set<T>().OrderByDescending(predicate).Skip(pageIndex * pageSize).Take(pageSize).ToList();
        }

    }
}
