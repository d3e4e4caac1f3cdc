/*
 * Keeps a book's table of contents as a flat list of chapters split into volume groups, each led
 * by a heading entry, and works out where each entry sits in a three-column grid. AddItem is the
 * only way entries get in. It derives a group key, creates a heading for the first chapter of a
 * new key, inserts the chapter after its group's existing chapters in both collections, and
 * records a column and row for it. OrginalCollection keeps every entry until reset, while
 * CollapsedGroup and UnCollapsedGroup remove and restore a group's chapters in NormalCollection
 * only. The row lookups read positions recorded during AddItem, and ResetCollection returns all
 * shared state to its start values before another list is loaded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalnoVel.BizModel.DataModel;
using System;
using Newtonsoft.Json;


namespace ZalnoVel.BizModel.DataModel
{
    /// <summary>
    /// 目录分组(组名称可折叠展开)数组对象，Added and Removed
    /// </summary>
    public class GroupedObservableCollection
    {
        /// <summary>
        /// 只包含未折叠部分
        /// </summary>
        public ObservableCollection<ChapterData> NormalCollection; //折叠部分已经被删除只包含未折叠部分
        /// <summary>
        /// 原始目录，包含折叠部分
        /// </summary>
        public ObservableCollection<ChapterData> OrginalCollection;
        /// <summary>
        /// 显示在目录页面的章节总数
        /// </summary>
        public int ItemCount
        {
            get
            {
                // Subtracts the headings. With 2 groups holding 5 and 3 chapters,
                // OrginalCollection has 10 entries and this returns 8.
                return OrginalCollection.Count - goupCount;
            }
        }
        /// <summary>
        /// 目录中的组名称数量
        /// </summary>
        public int goupCount;

        /// <summary>
        /// Chapter id of the first chapter seen since the volume name last changed, and part of the
        /// group key built by GetTypeFromChapterData. It is -1 until the first AddItem.
        /// </summary>
        private int volumeFirstChapterId = -1;
        /// <summary>
        /// Volume name of the previously added chapter, compared with each new chapter to decide
        /// whether a new key starts.
        /// </summary>
        private string lastVolumeName;

        /// <summary>
        /// Maps a group key to the number of chapters added to that group, which is also how far
        /// past the heading the next chapter is inserted.
        /// </summary>
        private Dictionary<string, int> _groupItemCountDic = new Dictionary<string, int>(); //组内包含的item个数
        /// <summary>
        /// Heading entry for each group key, used to find a group's position with IndexOf.
        /// </summary>
        private Dictionary<string, ChapterData> _groupTitleRefDic = new Dictionary<string, ChapterData>(); //key 值代表 分组名 
        /// <summary>
        /// Group keys in the order their groups were created; GetGruopCountBeforeIndex walks it
        /// backwards.
        /// </summary>
        private Collection<string> _groupTitleCode = new Collection<string>(); //组名先添加，按序
        /// <summary>
        /// Holds one position per entry in the order the entries were added, headings included.
        /// Entry n's cell is _itemPositions[n] only while each chapter belongs to the most recently
        /// created group, so that adding and display order agree.
        /// </summary>
        private Collection<ItemPosition> _itemPositions = new Collection<ItemPosition>(); //item的坐标列表，每个item的列号 列数
        /// <summary>
        /// Maps a row number to the OrginalCollection index of the first entry in that row. It is
        /// written only when a row starts.
        /// </summary>
        private Dictionary<int, int> _posYToIndex = new Dictionary<int, int>();  //从行数到所在行的第一个item在OrginalCollection的Index，是几行到 显示出该行的第一个item的index

        /// <summary>
        /// A grid cell, where x is the column (0 to 2) and y is the row.
        /// </summary>
        private class ItemPosition
        {
            public int x;
            public int y;
            public ItemPosition(int ps, int py)
            {
                x = ps;
                y = py;
            }
        }

        /// <summary>
        /// Set when a heading has just been added, so the next chapter starts a fresh row below it
        /// instead of sharing the heading's row.
        /// </summary>
        private bool isGroupTitleBefore;

        //为了知道添加的item实在哪一行
        private int lastPosX = -1;

        /// <summary>
        /// lastPosX and lastPosY are the cell of the most recently placed entry. Starting at -1
        /// makes the first heading land on row 0.
        /// </summary>
        private int lastPosY = -1;

        /// <summary>
        /// 初始化
        /// </summary>
        public GroupedObservableCollection()
        {
            NormalCollection = new ObservableCollection<ChapterData>();
            OrginalCollection = new ObservableCollection<ChapterData>();

            _groupItemCountDic = new Dictionary<string, int>();
            _groupTitleRefDic = new Dictionary<string, ChapterData>();
            _groupTitleCode = new Collection<string>();
            _itemPositions = new Collection<ItemPosition>();
            _posYToIndex = new Dictionary<int, int>();           
        }

        #region 模拟GridView的功能

        /// <summary>
        /// 添加元素
        /// </summary>
        /// <param name="cd">添加的Item数据</param>
        public void AddItem(ChapterData cd)
        {
            // Must run before the count lookup, because it also writes the fallback volume name
            // into cd and advances the volume tracking fields.
            string groupType = GetTypeFromChapterData(cd);

            cd.GroupType = groupType;

            // An existing key only increases the count, so the insert index below grows by one
            // each time.
            if (_groupItemCountDic.Keys.Contains(groupType))  //已属于该分组
            {
                _groupItemCountDic[groupType]++;
            }
            else  //新建分组
            {
                // A new key creates an expanded heading entry that takes its display name and code
                // from the chapter and is appended at the end of both collections.
                ChapterData group = new ChapterData();
                group.IsGroupTitle = true;
                group.IsGroupExpanded = true;
                group.ChapterName = cd.VolumeName;
                group.VolumeCode = cd.VolumeCode;
                group.VolumeName = cd.VolumeName;
                group.GroupType = cd.GroupType;

                _groupItemCountDic.Add(groupType, 1);
                _groupTitleRefDic.Add(groupType, group);
                _groupTitleCode.Add(groupType);

                OrginalCollection.Add(group);  //新增组名
                NormalCollection.Add(group);

                // A heading always occupies its own new row at column 0.
                lastPosX = 0;
                lastPosY++;
                _itemPositions.Add(new ItemPosition(0, lastPosY));     //增加新的行对象
                _posYToIndex.Add(lastPosY, OrginalCollection.Count - 1); //从开始第几行 到每行第一个item的index

                goupCount++;

                isGroupTitleBefore = true;  //组名之前的最后一个
            }

            //添加索引 
            int index = OrginalCollection.IndexOf(_groupTitleRefDic[groupType]) + _groupItemCountDic[groupType];
            // The index is the heading position plus the count already incremented, so the first
            // chapter goes right after its heading (count 1) and later ones follow the previous
            // chapter. The same index is used in NormalCollection, which lines up only while both
            // collections hold the same entries before it.
            OrginalCollection.Insert(index, cd);
            NormalCollection.Insert(index, cd);

            //添加行位置对象
            if (isGroupTitleBefore)
            {
                // The first chapter after a heading opens a new row. Trace from an empty list:
                // chapter A of a new volume puts the heading at row 0, index 0, and A at row 1,
                // column 0, index 1.
                isGroupTitleBefore = false;
                lastPosY++;
                _itemPositions.Add(new ItemPosition(0, lastPosY));
                _posYToIndex.Add(lastPosY, OrginalCollection.Count - 1);
            }
            else if (lastPosX == 2)
            {
                // A row holds three columns, so after column 2 the next chapter wraps. Continuing
                // the trace, B and C land in row 1 at columns 1 and 2, then D opens row 2 and
                // _posYToIndex[2] becomes 4.
                lastPosX = 0;
                lastPosY++;
                _itemPositions.Add(new ItemPosition(0, lastPosY));
                _posYToIndex.Add(lastPosY, OrginalCollection.Count - 1);
            }
            else
            {
                // Otherwise the chapter takes the next column of the current row.
                lastPosX++;
                _itemPositions.Add(new ItemPosition(lastPosX, lastPosY));
            }
        }

        #endregion 模拟GridView的功能

        /// <summary>
        /// 折叠组
        /// </summary>
        /// <param name="cd"></param>
        public void CollapsedGroup(ChapterData cd)
        {
            // Removes the group's chapters from NormalCollection only, by deleting the entry after
            // the heading count times. cd may be the heading or any chapter of the group, since
            // only its GroupType is read. The group must currently be expanded in
            // NormalCollection, and IsGroupExpanded is not changed here.
            string groupType = cd.GroupType;
            int count = _groupItemCountDic[groupType];
            int index = NormalCollection.IndexOf(_groupTitleRefDic[groupType]);
            for (int i = 0; i < count; i++)
            {
               NormalCollection.RemoveAt(index + 1);
            }
        }

        /// <summary>
        /// 取消折叠分组
        /// </summary>
        public void UnCollapsedGroup(ChapterData cd)
        {
            // cd must be the heading itself, because its own positions are used as the anchor.
            // Chapters are copied back from OrginalCollection in order, each inserted after the
            // previous one, so the group must currently be collapsed.
            string groupType = cd.GroupType;
            int count = _groupItemCountDic[groupType];
            int index = NormalCollection.IndexOf(cd);
            int originalIndex = OrginalCollection.IndexOf(cd);
            for (int i = 0; i < count; i++)
            {
                ChapterData oCd = OrginalCollection[originalIndex + i + 1];
                NormalCollection.Insert(index + i + 1, oCd);                                
            }
        }

        /// <summary>
        /// 获得指定位置（指定的item所在项的下标）前边包含了多少个组（该item所处组的前边包含的组的数量 不包含自身所在组）
        /// </summary>
        /// <param name="index">item所在位置的下标</param>
        /// <returns></returns>
        public int GetGruopCountBeforeIndex(int index)
        {
            // Walks headings from the last created to the first and returns one plus the position
            // of the first heading whose index is below index, which is the number of headings
            // before index. Example with headings at 0 and 5: index 6 gives 2, index 5 gives 1,
            // and index 0 gives 0.
            for (int i = goupCount - 1; i >= 0; i--)
            {
                int n = OrginalCollection.IndexOf(_groupTitleRefDic[_groupTitleCode[i]]);
                if (n < index)
                {
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        ///  判断位置为index的Item是否是组名的Item
        /// </summary>
        /// <param name="index">从0开始的index</param>
        /// <returns></returns>
        public bool IsGroupTitle(int index)
        {
            // index is an OrginalCollection position, not a NormalCollection one.
            return OrginalCollection[index].IsGroupTitle;
        }

        /// <summary>
        /// 获得指定位置的Item的列号和行号（类似GridView的控件）
        /// </summary>
        /// <param name="column"></param>
        /// <param name="row"></param>
        /// <param name="IsGroupTitle"></param>
        /// <param name="index"></param>
        public void GetItemColumnAndRow(out int column, out int row, out bool IsGroupTitle, int index)
        {
            // Positions share indices with OrginalCollection. An index past the end yields column
            // 0, row 0 and a heading flag of true.
            if (_itemPositions.Count > 0 && index < _itemPositions.Count)
            {

                ItemPosition ip = _itemPositions[index];

                column = ip.x;
                row = ip.y;
                IsGroupTitle = OrginalCollection[index].IsGroupTitle;
            }
            else
            {
                column = 0;
                row = 0;
                IsGroupTitle = true;
            }          
        }

        /// <summary>
        /// 获得指定index下标Item所在位置的行数
        /// </summary>
        /// <param name="index">item在目录index中的下标</param>
        /// <returns></returns>
        public int GetItemRow(int index)
        {
            if (_itemPositions.Count > 0)
            {
                // Clamps the index into range: a negative value becomes 0 and a value that is too
                // large becomes the last entry. With 10 entries recorded, index 25 returns the row
                // of entry 9.
                index = index < 0 ? 0 : index;
                index = index > (_itemPositions.Count - 1) ? (_itemPositions.Count - 1) : index;
                return _itemPositions[index].y;
            }
            else
            {
                // With no entries yet, the row is 0.
                return 0;
            }
        }

        /// <summary>
        /// 获得最大的行数
        /// </summary>
        /// <returns>从第几行开始</returns>
        public int GetMaxRowNum()
        {
            if (_itemPositions.Count > 0)
            {
                // The last entry added has the largest row, so its row plus one is the row count;
                // rows 0 to 4 give 5.
                return _itemPositions.Last().y + 1;  //返回的是从第几行开始 (行数 + 1)
            }
            else
            {
                // An empty list still reports one row.
                return 1;
            }
        }

        /// <summary>
        /// 获得从a行a列开始显示所显示的第一个item的下标
        /// </summary>
        /// <param name="py"></param>
        /// <returns></returns>
        public int GetFirstVisibleItemIndex(int py)
        {
            if (_posYToIndex.ContainsKey(py))
            {
                // Only rows recorded when a row starts are keys, so a row number past the end
                // returns 0.
                return _posYToIndex[py];
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 清空所有
        /// </summary>
        public void ResetCollection()
        {
            // Clears every collection and counter AddItem relies on, including the volume
            // tracking, so the next AddItem starts a new group at row 0.
            OrginalCollection.Clear();
            NormalCollection.Clear();
            _groupItemCountDic.Clear();
            _groupTitleRefDic.Clear();
            _groupTitleCode.Clear();
            _itemPositions.Clear();
            lastPosX = -1;
            lastPosY = -1;
            goupCount = 0;
            isGroupTitleBefore = false;
            _posYToIndex.Clear();
            volumeFirstChapterId = -1;
            lastVolumeName = null;
        }

        /// <summary>
        /// 下载后的目录Temp数据添加Group分组字段
        /// </summary>
        /// <param name="cd"></param>
        /// <returns></returns>
        private string GetTypeFromChapterData(ChapterData cd)
        {
            // Starts a new key when the volume name differs from the previous chapter's. The
            // comparison uses the name before the fallback below is applied, and a null VolumeName
            // throws here.
            if (!cd.VolumeName.Equals(this.lastVolumeName))
            {
                this.volumeFirstChapterId = cd.ChapterId;
                this.lastVolumeName = cd.VolumeName;
            }
            //章节目录没有卷名称，以作品目录卷名称代替上一个的章节名或章节名称
            cd.VolumeName = cd.VolumeName.Equals("") ? "作品目录" : cd.VolumeName;
            // The key is the volume name plus the first chapter id, so chapters 10 and 11 of
            // volume V both get key V10 and share one group. A volume name that reappears after a
            // different volume gets a new key. The key uses lastVolumeName, taken before the
            // fallback, while cd.VolumeName now carries the fallback for display.
            return this.lastVolumeName + this.volumeFirstChapterId.ToString();
        }
    }
}
