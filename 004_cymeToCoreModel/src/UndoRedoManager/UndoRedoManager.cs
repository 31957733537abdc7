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
        private static UndoRedoManager instance;
        private static readonly object instanceLock = new object();

        private readonly Stack<Operation> undoStack = new Stack<Operation>();
        private readonly Stack<Operation> redoStack = new Stack<Operation>();
        private bool undoing;
        private bool redoing;

        public static UndoRedoManager Instance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new UndoRedoManager();
                }
                return instance;
            }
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
            Operation operation = new Operation(() => undoOperation(undoData), description);
            if (undoing)
            {
                redoStack.Push(operation);
            }
            else if (redoing)
            {
                undoStack.Push(operation);
            }
            else
            {
                undoStack.Push(operation);
                redoStack.Clear();
            }
        }

        public void Undo()
        {
            if (undoStack.Count == 0)
            {
                return;
            }
            Operation operation = undoStack.Pop();
            undoing = true;
            try
            {
                operation.Execute();
            }
            finally
            {
                undoing = false;
            }
        }

        public void Redo()
        {
            if (redoStack.Count == 0)
            {
                return;
            }
            Operation operation = redoStack.Pop();
            redoing = true;
            try
            {
                operation.Execute();
            }
            finally
            {
                redoing = false;
            }
        }

        public void Clear()
        {
            undoStack.Clear();
            redoStack.Clear();
        }

        private sealed class Operation
        {
            public Action Execute { get; private set; }

            public string Description { get; private set; }

            public Operation(Action execute, string description)
            {
                Execute = execute;
                Description = description;
            }
        }
    }
}
