/*
 * Defines a callback type that takes no arguments and returns nothing.
 */
namespace TalkApp2BothNew.UserCtrls
{
    public delegate void AfterHideDelegate();
}
