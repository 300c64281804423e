/*
 * Gives any model a shared, settable CreateTime timestamp property.
 */
using System;

namespace TalkApp2BothNew.Interfaces
{
    /// <summary>
    /// 如果API時固定有副作用：CreateTime的話，可以重用這個interface把這屬性集中管理
    /// </summary>
    public interface ICreateTime
    {
        DateTime CreateTime { get; set; }
    }
}
