using System;
using System.Collections.Generic;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner
{
    public interface IRevertibleAction
    {
        /// <summary>
        /// Clears the static money hooks on subsystem registration so callbacks from an earlier
        /// play session are not kept.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticData()
        {
            tryChangeBalance = null;
            changeBalance = null;
        }
        
        public static Func<float, bool> tryChangeBalance;
        public static Action<float> changeBalance;
        /// <summary>
        /// Returns false when the action could not be applied; CompositeRevertibleAction treats
        /// that as the signal to roll back.
        /// </summary>
        bool Do();
        bool Undo();
    }

    /// <summary>
    /// Composes several actions into a single revertible action. If one fails in <see cref="Do"/>, all the actions that were successfully executed
    /// are reverted. If one fails in <see cref="Undo"/> the failure is ignored.
    /// </summary>
    public class CompositeRevertibleAction : IRevertibleAction
    {
        /// <summary>
        /// A stack used to track which revertable action types are currently being executed. 
        /// </summary>
        private static readonly Stack<HashSet<Type>> TypeStack = new Stack<HashSet<Type>>();
        
        /// <summary>
        /// Held as passed in; a null entry is skipped when types are collected but would throw when
        /// Do or Undo is called on it.
        /// </summary>
        private readonly IRevertibleAction[] _actions;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeRevertibleAction"/> class.
        /// </summary>
        /// <param name="actions">The actions to be executed in order.</param>
        public CompositeRevertibleAction(params IRevertibleAction[] actions)
        {
            _actions = actions;
        }

        /// <summary>
        /// A flag indicating whether any <see cref="CompositeRevertibleAction"/> is currently executing.
        /// </summary>
        public static bool IsExecutingComposite => TypeStack.Count > 0;
        
        /// <summary>
        /// Attempts to execute the <see cref="Do"/> method on the revertible actions in order.
        /// If an action fails, all previously successful actions will revert to maintain a stable state.
        /// </summary>
        /// <returns>True if all actions succeeded, false otherwise.</returns>
        public bool Do()
        {
            // The context is pushed before any child runs so children can ask
            // IsExecutingCompositeWith about their siblings; the finally block pops it even if a
            // child throws.
            PushContext();
            try
            {
                for (var i = 0; i < _actions.Length; i++)
                {
                    // On failure only the children before i are undone, in reverse order; the
                    // failing child is assumed to have left nothing to undo. For example, if child
                    // 2 of 0..3 fails, 1 then 0 are undone.
                    if (!_actions[i].Do())
                    {
                        for (var j = i - 1; j >= 0; j--)
                        {
                            _actions[j].Undo();
                        }

                        return false;
                    }
                }

                return true;
            }
            finally
            {
                PopContext();
            }
        }

        /// <summary>
        /// Attempts to execute the <see cref="Undo"/> method on the revertible actions in reverse order.
        /// If an action fails, it will be ignored.
        /// </summary>
        /// <returns>True if all actions were undone successfully, false otherwise.</returns>
        public bool Undo()
        {
            PushContext();
            try
            {
                var success = true;
                for (var i = _actions.Length - 1; i >= 0; i--)
                {
                    // Uses &= rather than && so every child is still undone after an earlier one
                    // fails.
                    success &= _actions[i].Undo();
                }

                return success;
            }
            finally
            {
                PopContext();
            }
        }
        
        /// <summary>
        /// Checks whether the currently executing composite action includes an action of type <see cref="T"/>.
        /// </summary>
        /// <typeparam name="T">The revertible action type to look for.</typeparam>
        /// <returns>True if an action of type <see cref="T"/> is currently being executed; otherwise, false.</returns>
        public static bool IsExecutingCompositeWith<T>() where T : IRevertibleAction
        {
            // Only the innermost composite is checked, so a type held only by an outer composite
            // is not found while a nested one runs.
            return TypeStack.Count != 0 && TypeStack.Peek().Contains(typeof(T));
        }
        
        /// <summary>
        /// Checks whether the currently executing composite action includes an action of the specified type.
        /// </summary>
        /// <param name="type">The revertible action type to look for.</param>
        /// <returns>True if an action of the given type is currently being executed; otherwise, false.</returns>
        public static bool IsExecutingCompositeWith(Type type)
        {
            if (TypeStack.Count == 0 || type == null)
            {
                return false;
            }
            
            return TypeStack.Peek().Contains(type);
        }
        
        /// <summary>
        /// Pushes a context containing the types of all child actions onto the execution stack.
        /// </summary>
        private void PushContext()
        {
            var types = new HashSet<Type>();
            foreach (var action in _actions)
            {
                if (action != null)
                {
                    // Exact runtime types are stored, so a query for a base type or interface does
                    // not match a derived action.
                    types.Add(action.GetType());
                }
            }

            TypeStack.Push(types);
        }
        
        /// <summary>
        /// Pops the most recent context from the execution stack.
        /// </summary>
        private static void PopContext()
        {
            // The count guard keeps an unbalanced pop from throwing on an empty stack.
            if (TypeStack.Count > 0)
            {
                TypeStack.Pop();
            }
        }
    }
}
