/*
 * Gives BoardLayout the helpers of the generic EnumExtensions base by subclassing it without
 * adding members.
 */
using System;

namespace Pelsara.Mirage.Client.Board
{
    public class BoardLayoutExtensions : EnumExtensions<BoardLayout>
    { }
}
