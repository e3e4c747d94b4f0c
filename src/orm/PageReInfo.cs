/*
 * Plain holders with no mapping attributes: PageReInfo pairs one PageReWrite rule with a
 * dictionary of PageCreateInfo entries, each holding a key, path, expiry time, URL and last
 * regeneration time.
 */
using System;
using System.Collections.Generic;

namespace SelveZa.orm
{
    /// <summary>
    /// 页面静态化信息
    /// </summary>
    public class PageCreateInfo
    {
        //关键id
        public string KeyStr { get; set; }

//访问路径
        public string Patch { get; set; }

        //过期时间
        public DateTime GqDate { get; set; }

        public string Url { get; set; }

        public DateTime LastReTime { get; set; }
    }


    /// <summary>
    /// 页面静态化信息
    /// </summary>
    public class PageReInfo
    {
        //页面静态化
        public PageReWrite Re { get; set; }
        //静态化的文件
        public Dictionary<string, PageCreateInfo> Pages { get; set; }
    }
}
