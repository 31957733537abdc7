using System;
using System.Collections.Generic;

namespace cymeTo.UndoRedoManager
{
    /// <summary>
    /// Restores the state held in undoData.
    /// </summary>
    public delegate void UndoRedoOperation<T>(T undoData);

    /// <summary>
    /// The program's undo/redo history. After each change the caller pushes the operation that
    /// reverts it. Undo runs the latest one; an operation that pushes its own reverse while it
    /// runs (as the callers' do) puts that reverse on the redo side, and the same during Redo
    /// puts it back on the undo side. A new change pushed outside Undo/Redo clears the redo side.
    /// </summary>
    public class UndoRedoManager
    {
        private static readonly UndoRedoManager instance = new UndoRedoManager();

        private readonly Stack<Action> undoStack = new Stack<Action>();
        private readonly Stack<Action> redoStack = new Stack<Action>();
        // The side an operation pushed while Undo or Redo runs goes to; null otherwise.
        private Stack<Action> reverseStack;

        public static UndoRedoManager Instance()
        {
            return instance;
        }

        private UndoRedoManager() { }

        public bool HasUndoOperations
        {
            get { return undoStack.Count > 0; }
        }

        public bool HasRedoOperations
        {
            get { return redoStack.Count > 0; }
        }

        public void Push<T>(UndoRedoOperation<T> undoOperation, T undoData, string description)
        {
            Action operation = () => undoOperation(undoData);
            if (reverseStack != null)
            {
                reverseStack.Push(operation);
            }
            else
            {
                undoStack.Push(operation);
                redoStack.Clear();
            }
        }

        public void Undo()
        {
            Run(undoStack, redoStack);
        }

        public void Redo()
        {
            Run(redoStack, undoStack);
        }

        public void Clear()
        {
            undoStack.Clear();
            redoStack.Clear();
        }

        private void Run(Stack<Action> from, Stack<Action> reverse)
        {
            if (from.Count == 0)
            {
                return;
            }
            Action operation = from.Pop();
            reverseStack = reverse;
            try
            {
                operation();
            }
            finally
            {
                reverseStack = null;
            }
        }
    }
}
