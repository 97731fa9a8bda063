/*
 * Builds a command service holding two queues of seven log commands each, then drives it from the
 * keyboard. Space flips autoMovenNext, and the right and left arrows pass that flag to Execute and
 * Revert along with a callback that logs once the service reports completion.
 */
using Pelsara.Framework.Commands;
using UnityEngine;

/// <summary>
/// Test behaviour that fills two command queues with log commands and steps through them with the keyboard
/// </summary>
public class CommandTester : MonoBehaviour
{
    private bool autoMovenNext;

    private ICommandService commandService;

    private void Start()
    {
        commandService = new CommandController();

        var firstQueue = new CommandQueue();
        firstQueue.AddCommand(new LogCommand("Log 1"));
        firstQueue.AddCommand(new LogCommand("Log 2"));
        firstQueue.AddCommand(new LogCommand("Log 3"));
        firstQueue.AddCommand(new LogCommand("Log 4"));
        firstQueue.AddCommand(new LogCommand("Log 5"));
        firstQueue.AddCommand(new LogCommand("Log 6"));
        firstQueue.AddCommand(new LogCommand("Log 7"));

        var secondQueue = new CommandQueue();
        secondQueue.AddCommand(new LogCommand("Log 11"));
        secondQueue.AddCommand(new LogCommand("Log 22"));
        secondQueue.AddCommand(new LogCommand("Log 33"));
        secondQueue.AddCommand(new LogCommand("Log 44"));
        secondQueue.AddCommand(new LogCommand("Log 55"));
        secondQueue.AddCommand(new LogCommand("Log 66"));
        secondQueue.AddCommand(new LogCommand("Log 77"));

        // Each queue goes to the service as a single command, the first queue before the second.
        commandService.AddCommand(firstQueue);
        commandService.AddCommand(secondQueue);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // GetKeyDown fires once per press, so holding Space toggles the flag only once. The
            // new value applies from the next arrow press.
            autoMovenNext = !autoMovenNext;
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            commandService.Execute(autoMovenNext, ExecuteCallback);
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            commandService.Revert(autoMovenNext, RevertCallback);
        }
    }

    private void ExecuteCallback()
    {
        Debug.Log("Finished Execute");
    }

    private void RevertCallback()
    {
        Debug.Log("Finished Revert");
    }
}
