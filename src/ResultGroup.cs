/*
 * Base for grouped game results: keeps the callback that receives the group and a completion
 * action, and caches the game result queue on construction.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using System;

public abstract class ResultGroup<TGroup>
{
    protected Action<TGroup, Action> callback;
    protected ServiceReference<IGameService> gameService;
    protected GameResultQueue resultQueue;

    public ResultGroup(Action<TGroup, Action> callback)
    {
        this.callback = callback;
        this.resultQueue = gameService.Reference.GameResultQueue;
    }

    public abstract void RemoveListeners();
}
