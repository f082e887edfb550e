/*
 * Exponential backoff timer. Each Start while already retrying doubles the wait, from 2 seconds up
 * to a 300 second cap. CanRetry adds up frame time until that wait is reached.
 */
using UnityEngine;

public class SARetryTimer {

	private const float RetryIntervalDefault = 2;
	private const float RetryIntervalMax = 300;
	
	public bool Retrying {get;private set;}
	
	private float _retryWaitTime;
	private float _retryInterval = RetryIntervalDefault;
	
	public void Reset()
	{
		_retryWaitTime = 0;
		_retryInterval = RetryIntervalDefault;
	}
	
	public void Start()
	{
		_retryWaitTime = 0;
		if(Retrying)
		{
			// Doubling gives 2, 4, 8, ... 256; the next value, 512, is clamped to 300.
			_retryInterval += _retryInterval;
			if(_retryInterval > RetryIntervalMax)
			{
				_retryInterval = RetryIntervalMax;
			}
		}
		Retrying = true;
	}
	
	public void Stop()
	{
		Reset ();
		Retrying = false;
	}
	
	public bool CanRetry
	{
		get
		{
			// Reading CanRetry advances the clock, so it should be read once per frame.
			_retryWaitTime += Time.deltaTime;
			if(_retryWaitTime >= _retryInterval)
			{
				return true;
			}
			return false;
		}
	}
}
