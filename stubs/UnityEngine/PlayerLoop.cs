// Stand-in for Unity's engine, not the engine itself (see Object.cs): the frame loop of a player.
// The host builds the scene, calls Awake once, then Frame with the time of each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float rate;
        }

        /// <summary>The scene: every live GameObject, in the order it was created.</summary>
        public static readonly List<GameObject> objects = new List<GameObject>();
        /// <summary>The clock, in seconds, as the host last set it.</summary>
        public static float time;
        /// <summary>Set by Application.Quit: the host stops after the current frame.</summary>
        public static bool ended;

        internal static readonly List<Invocation> invocations = new List<Invocation>();
        private static List<(MonoBehaviour owner, IEnumerator routine)> nextFrame = new List<(MonoBehaviour, IEnumerator)>();
        private static List<(MonoBehaviour owner, IEnumerator routine)> endOfFrame = new List<(MonoBehaviour, IEnumerator)>();

        /// <summary>Empties the scene and the loop for a new one.</summary>
        public static void Clear()
        {
            objects.Clear();
            invocations.Clear();
            nextFrame.Clear();
            endOfFrame.Clear();
            time = 0;
            ended = false;
        }

        public static void Awake()
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                Send(behaviour, "Awake");
            }
        }

        /// <summary>One frame at the given time: Start, Update, due invocations, the coroutines that
        /// waited since the last frame, the cameras' rendering, then what waits for this frame's end.</summary>
        public static void Frame(float now)
        {
            time = now;
            List<(MonoBehaviour owner, IEnumerator routine)> waiting = nextFrame;
            nextFrame = new List<(MonoBehaviour, IEnumerator)>();
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                Send(behaviour, "Update");
            }
            foreach (Invocation invocation in invocations.ToArray())
            {
                if (invocations.Contains(invocation) && !invocation.owner.gameObject.destroyed && invocation.due <= time)
                {
                    invocation.due += invocation.rate;
                    Send(invocation.owner, invocation.method);
                }
            }
            ResumeAll(waiting);
            foreach (Camera camera in Camera.allCameras)
            {
                camera.Render();
            }
            waiting = endOfFrame;
            endOfFrame = new List<(MonoBehaviour, IEnumerator)>();
            ResumeAll(waiting);
            Input.axes.Clear();
        }

        internal static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null || behaviour.gameObject.destroyed)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        /// <summary>Runs a coroutine to its next yield and files it under the time it waits for.</summary>
        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (owner.gameObject.destroyed || !routine.MoveNext())
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return;
            }
            (routine.Current is WaitForEndOfFrame ? endOfFrame : nextFrame).Add((owner, routine));
        }

        private static void ResumeAll(List<(MonoBehaviour owner, IEnumerator routine)> waiting)
        {
            foreach ((MonoBehaviour owner, IEnumerator routine) in waiting)
            {
                Resume(owner, routine);
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }
    }
}
