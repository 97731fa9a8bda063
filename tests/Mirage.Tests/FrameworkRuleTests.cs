/*
 * Checks framework rules that other code relies on: how promise rejections and returned promises
 * travel along chains, when Promise.All settles, and how routines and Promise.Routine follow
 * simulated time from EngineLoop.Run. It also checks that stopping a routine, or destroying its
 * owner, drops its callback and any nested enumerator, and how ServiceReference finds, loses and
 * waits for services in the shared ServiceLocator. The service tests remove what they register.
 */
using System;
using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Promises;
using UnityEngine;
using Xunit;

namespace Mirage.Tests
{
	public class FrameworkRuleTests
	{
		/// <summary>
		/// Does not implement IAsyncService, so registering it already counts as ready.
		/// </summary>
		private class PlainService
		{
		}

		/// <summary>
		/// Never reports ready by itself; only ReportInstanceReady makes it ready.
		/// </summary>
		private class SlowService : IAsyncService
		{
			public bool IsServiceReady
			{
				get { return false; }
			}
		}

		[Fact]
		public void ARejectionSkipsEveryThenAndACatchPassesItOn()
		{
			Promise promise = new Promise();
			Exception caught = null;
			Exception passedOn = null;
			bool thenRan = false;

			// Both Then handlers are skipped, and the second Catch still sees the same rejection
			// after the first one has handled it.
			promise.Then(() => { thenRan = true; })
				.Catch(exception => { caught = exception; })
				.Then(() => { thenRan = true; })
				.Catch(exception => { passedOn = exception; });
			InvalidOperationException rejection = new InvalidOperationException();
			promise.Reject(rejection);

			Assert.False(thenRan);
			Assert.Same(rejection, caught);
			Assert.Same(rejection, passedOn);

			Exception handlerException = new Exception();
			// An exception thrown inside a Catch handler becomes the rejection that the next Catch
			// receives.
			Promise<int>.Rejected(rejection).Catch(exception => { throw handlerException; }).Catch(exception => { passedOn = exception; });
			Assert.Same(handlerException, passedOn);
		}

		[Fact]
		public void ThenWithAPromiseReturningCallbackWaitsForThatPromise()
		{
			Promise first = new Promise();
			Promise inner = new Promise();
			bool done = false;

			// The cast selects the Then overload whose callback returns a promise, so the chain
			// waits for inner.
			first.Then(() => (IPromise)inner).Then(() => { done = true; });
			first.Resolve();
			Assert.False(done);

			inner.Resolve();
			Assert.True(done);
		}

		[Fact]
		public void AllResolvesWhenEveryPromiseDoesAndRejectsOnTheFirstRejection()
		{
			Promise a = new Promise();
			Promise b = new Promise();
			Promise all = (Promise)Promise.All(new IPromise[] { a, b });
			a.Resolve();
			Assert.Equal(Promise.State.Pending, all.CurState);
			b.Resolve();
			Assert.Equal(Promise.State.Resolved, all.CurState);

			Promise c = new Promise();
			// The second promise never settles, so the result can only come from c's rejection.
			Promise rejected = (Promise)Promise.All(new IPromise[] { c, new Promise() });
			c.Reject(new Exception());
			Assert.Equal(Promise.State.Rejected, rejected.CurState);
		}

		[Fact]
		public void PromiseRoutineResolvesWhenItsRoutineEnds()
		{
			Promise promise = (Promise)Promise.Routine(WaitOneSecond());

			// 0.5 seconds is not enough; after another 0.6 the total of 1.1 passes the one-second
			// wait.
			EngineLoop.Run(0.5f);
			Assert.Equal(Promise.State.Pending, promise.CurState);

			EngineLoop.Run(0.6f);
			Assert.Equal(Promise.State.Resolved, promise.CurState);
		}

		[Fact]
		public void WaitForSecondsCallsBackOnlyAfterTheSimulatedTime()
		{
			bool called = false;
			Routine.WaitForSeconds(1f, () => { called = true; });

			EngineLoop.Run(0.9f);
			Assert.False(called);

			EngineLoop.Run(0.2f);
			Assert.True(called);
		}

		[Fact]
		public void StoppingARoutineOrLosingItsOwnerCancelsItsWait()
		{
			bool stoppedCalled = false;
			Routine stopped = Routine.WaitForSeconds(0.5f, () => { stoppedCalled = true; });
			// Stopped before any frame has run, so the wait never completes.
			stopped.Stop();

			GameObject owner = new GameObject("Owner");
			bool ownedCalled = false;
			Routine owned = Routine.WaitForSeconds(owner.AddComponent<RoutineOwner>(), 0.5f, () => { ownedCalled = true; });
			// The routine's owner check sees the destroyed owner on its next step and ends without
			// calling back.
			UnityEngine.Object.DestroyImmediate(owner);

			// A routine waiting on another coroutine (a nested enumerator) stops that one too.
			int frames = 0;
			IEnumerator CountFrames() { while (true) { frames++; yield return null; } }
			IEnumerator WaitOnCounting() { yield return CountFrames(); }
			Routine waiting = Routine.Start(WaitOnCounting());
			EngineLoop.Run(0.1f);
			waiting.Stop();
			// Taken right after Stop; the frame count must stay at this value through the next
			// simulated second.
			int framesAtStop = frames;

			EngineLoop.Run(1f);
			Assert.False(stoppedCalled);
			Assert.False(ownedCalled);
			Assert.True(framesAtStop > 0);
			Assert.Equal(framesAtStop, frames);
			Assert.True(stopped.Ended);
			Assert.True(owned.Ended);
		}

		[Fact]
		public void AServiceReferenceLooksTheServiceUpWhenAskedAndLosesItOnRemove()
		{
			ServiceReference<PlainService> reference = new ServiceReference<PlainService>();
			Assert.Null(reference.Reference);

			PlainService service = new PlainService();
			ServiceLocator.Instance.RegisterInstance(service);
			Assert.Same(service, reference.Reference);

			ServiceLocator.Instance.Remove<PlainService>();
			Assert.Null(reference.Reference);
			Assert.False(ServiceLocator.Instance.HasService<PlainService>());
			// With true, a missing service throws instead of returning null.
			Assert.Throws<InvalidOperationException>(() => ServiceLocator.Instance.GetService<PlainService>(true));
		}

		[Fact]
		public void WaitingForReadyLastsUntilAnAsyncServiceReportsReadyButNotForAPlainService()
		{
			SlowService slowService = new SlowService();
			SlowService readySlowService = null;
			new ServiceReference<SlowService>().WaitForInstance(service => readySlowService = service, ServiceInstanceState.Ready);
			ServiceLocator.Instance.RegisterInstance(slowService);
			Assert.Null(readySlowService);
			ServiceLocator.Instance.ReportInstanceReady(slowService);
			Assert.Same(slowService, readySlowService);

			PlainService plainService = new PlainService();
			PlainService readyPlainService = null;
			new ServiceReference<PlainService>().WaitForInstance(service => readyPlainService = service, ServiceInstanceState.Ready);
			ServiceLocator.Instance.RegisterInstance(plainService);
			Assert.Same(plainService, readyPlainService);

			// The locator is a shared instance, so removing these keeps them out of other tests.
			ServiceLocator.Instance.Remove<SlowService>();
			ServiceLocator.Instance.Remove<PlainService>();
		}

		private static IEnumerator WaitOneSecond()
		{
			yield return new UnityEngine.WaitForSeconds(1f);
		}

		/// <summary>
		/// An empty component, only there to give the routine an owner whose object can be
		/// destroyed.
		/// </summary>
		private class RoutineOwner : MonoBehaviour
		{
		}
	}
}
