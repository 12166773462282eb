using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Curtain.Framework.Framework.Async;
using Xunit;

namespace Curtain.Tests.Framework
{
    /// <summary>AsyncInvoker&lt;T&gt; and AsyncInvoker&lt;K,T&gt;: invoke, callback, IsDoing, cancel.</summary>
    public class AsyncInvokerTests
    {
        [Fact]
        public void InvokeRunsMethodAndHandsResultToCallback()
        {
            var gate = new ManualResetEventSlim();
            var called = new ManualResetEventSlim();
            int result = 0;
            var invoker = new AsyncInvoker<int>("t", () => { gate.Wait(); return 42; }, r => { result = r; called.Set(); });

            invoker.Invoke();
            Assert.True(invoker.IsDoing);
            gate.Set();

            Assert.True(called.Wait(5000));
            Assert.Equal(42, result);
            Assert.True(SpinWait.SpinUntil(() => !invoker.IsDoing, 5000));

            // 2000 quick methods each, many ending before their Invoke returns: IsDoing still ends false
            var quick = Enumerable.Range(0, 2000).Select(i => new AsyncInvoker<int>("q", () => i, r => { })).ToList();
            var quickWithArg = Enumerable.Range(0, 2000).Select(i => new AsyncInvoker<int, int>("q", k => k, r => { })).ToList();
            quick.ForEach(q => q.Invoke());
            quickWithArg.ForEach(q => q.Invoke(1));
            Assert.True(SpinWait.SpinUntil(() => quick.All(q => !q.IsDoing) && quickWithArg.All(q => !q.IsDoing), 5000));
        }

        [Theory]
        [InlineData("abcd", 4)]
        [InlineData(5, -1)] // not a K: the method gets default(K)
        public void InvokeWithArgumentPassesItOn(object arg, int expected)
        {
            var called = new ManualResetEventSlim();
            int result = 0;
            var invoker = new AsyncInvoker<string, int>("t", s => s?.Length ?? -1, r => { result = r; called.Set(); });

            invoker.Invoke(arg);

            Assert.True(called.Wait(5000));
            Assert.Equal(expected, result);
        }

        [Fact]
        public void CancelReturnsAtOnceAndTheCallbackNeverRuns()
        {
            var gate = new ManualResetEventSlim();
            int callbacks = 0, finished = 0;
            var first = new AsyncInvoker<int>("t", () => { gate.Wait(); Interlocked.Increment(ref finished); return 1; },
                r => Interlocked.Increment(ref callbacks));
            var second = new AsyncInvoker<int, int>("t", k => { gate.Wait(); Interlocked.Increment(ref finished); return k; },
                r => Interlocked.Increment(ref callbacks));
            first.Invoke();
            second.Invoke(2);

            bool cancelled = false;
            var canceller = new Thread(() => cancelled = first.CancelInvoke() && second.CancelInvoke());
            canceller.Start();
            Assert.True(canceller.Join(3000) && cancelled);
            Assert.True(first.Cancel && second.Cancel);
            Assert.False(first.IsDoing || second.IsDoing);

            gate.Set();
            Assert.True(SpinWait.SpinUntil(() => finished == 2, 5000));
            Thread.Sleep(300);
            Assert.Equal(0, callbacks);
        }

        // AsyncFactory (internal): one registered call per method and code
        private static readonly Type Factory = typeof(AsyncInvoker<>).Assembly.GetType("Curtain.Framework.Framework.Async.AsyncFactory");

        private static AsyncInvoker<int> FactoryInvoke(Func<int> method, string code) =>
            (AsyncInvoker<int>)Factory.GetMethods().Single(m => m.Name == "Invoke" && m.GetGenericArguments().Length == 1)
                .MakeGenericMethod(typeof(int)).Invoke(null, new object[] { method, (Action<int>)(r => { }), code });

        private static object Factory1(string name, string factoryCode) => Factory.GetMethod(name, new[] { typeof(string) }).Invoke(null, new object[] { factoryCode });

        [Fact]
        public void FactoryKeepsOneCallPerCode()
        {
            Func<ManualResetEventSlim, Func<int>> waiting = gate => () => { gate.Wait(); return 1; }; // one method for every gate
            ManualResetEventSlim gate1 = new ManualResetEventSlim(), gate2 = new ManualResetEventSlim();
            AsyncInvoker<int> first = FactoryInvoke(waiting(gate1), "f");
            string code = first.FactoryCode;
            Assert.True((bool)Factory1("Cancel", code));
            AsyncInvoker<int> second = FactoryInvoke(waiting(gate2), "f");
            Assert.NotSame(first, second);

            // the cancelled call ends: the running one stays registered
            gate1.Set();
            Assert.True(SpinWait.SpinUntil(() => first.Result.IsCompleted, 5000));
            Thread.Sleep(300);
            Assert.Equal(true, Factory1("IsDoing", code));
            Assert.Same(second, FactoryInvoke(waiting(gate2), "f"));
            gate2.Set();
            Assert.True(SpinWait.SpinUntil(() => Factory1("IsDoing", code) == null, 5000));

            // quick calls from several threads at once, each ending on the pool and leaving the list
            var quick = new AsyncInvoker<int>[4000];
            Parallel.For(0, 8, t =>
            {
                for (int i = t; i < quick.Length; i += 8) quick[i] = FactoryInvoke(() => 2, "q" + i);
            });
            Assert.True(SpinWait.SpinUntil(() => quick.All(q => Factory1("GetInvoker", q.FactoryCode) == null), 5000));
        }
    }
}
