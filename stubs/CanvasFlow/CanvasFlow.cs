// Stand-in for the P7.CanvasFlow package: a canvas is shown or hidden by a storyboard transition
// that the host registers; canvases are inactive until shown.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace P7.CanvasFlow
{
    public class CanvasController : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }
        protected virtual void CanvasWillAppear() { }
        protected virtual void CanvasDidAppear() { }
        protected virtual void CanvasDidDisappear() { }

        public void PerformTransitionWithIdentifier(string identifier)
        {
            var destination = Storyboard.Destination(this, identifier);
            if (destination == null)
            {
                Debug.Log($"canvas: {name} has no transition {identifier}");
                return;
            }
            CanvasDidDisappear();
            gameObject.SetActive(false);
            destination.Show();
        }

        internal void Show()
        {
            gameObject.SetActive(true);
            Console.WriteLine($"canvas: {name}");
            CanvasWillAppear();
            CanvasDidAppear();
        }
    }

    // Host side: the transitions between canvases, and the canvas shown when a scene is built.
    public static class Storyboard
    {
        static readonly List<(CanvasController from, string identifier, CanvasController to)> transitions = new List<(CanvasController, string, CanvasController)>();

        public static CanvasController initial { get; set; }

        public static void Add(CanvasController from, string identifier, CanvasController to) => transitions.Add((from, identifier, to));

        internal static CanvasController Destination(CanvasController from, string identifier)
            => transitions.FirstOrDefault(t => ReferenceEquals(t.from, from) && t.identifier == identifier).to;

        internal static void ShowInitial()
        {
            var first = initial;
            initial = null;
            first?.Show();
        }

        internal static void Clear() => transitions.Clear();
    }
}
