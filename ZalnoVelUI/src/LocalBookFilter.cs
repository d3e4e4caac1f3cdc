/*
 * An IShelfFilter for the local bookshelf whose Filter method throws NotSupportedException on
 * every call, so the source collection is never read or changed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;
using ZalnoVel.Common.Utils;
using ZalnoVel.Common.Datas;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.UI.UIManagement.DataStruct;
using ZalnoVel.UI.Common;
using ZalnoVel.Common.Utils.GlobalTrace;
using ZalnoVel.BizService.LocalBook;
using ZalnoVel.BizService;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizModel.DataModel.ModelPool;
using ZalnoVel.BizService.LocalBook.Format;

namespace ZalnoVel.UI
{
    /// <summary>
    /// 本地书架过滤器
    /// </summary>
    public class LocalBookFilter : IShelfFilter
    {
        /// <summary>
        /// 过滤
        /// </summary>
        public void Filter(ICollection<Book> source)
        {
            // Reached for any argument, whether the collection is empty, null or full.
            throw new System.NotSupportedException();
        }
    }
}
