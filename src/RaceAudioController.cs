/*
 * Plays positional race sound effects for a set of cars. Set stores the cars and subscribes
 * handlers to each car's turn-on, turn-off, status and speed events, and those handlers play
 * sounds at the car's position through AudioManager. StartCarsAudioTracking runs a per-frame
 * coroutine that passes every car to trackCarAudio, and StopCarsAudioTracking stops the last
 * coroutine started. Set has to come first, because the coroutine reads the stored cars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaceAudioController : MonoBehaviour
{
    protected CarStatusController[] cars;
    protected Coroutine currentCarsAudioTracking;
	
    #region Main Events

    protected void trackCarAudio(CarStatusController _car)
    {
    }

    protected IEnumerator carsAudioTracking()
    {
        float timePassed = 0.0f;
        while (true)
        {
            for (int i = 0; i < cars.Length; i++)
            {
                trackCarAudio(cars[i]);
            }
            // Yields once per frame, so every car is visited each frame until the coroutine is
            // stopped.
            yield return null;
            timePassed += Time.deltaTime;
        }
    }

    public void StartCarsAudioTracking()
    {
        currentCarsAudioTracking = StartCoroutine(carsAudioTracking());
    }

    public void StopCarsAudioTracking()
    {
        // Stops only the handle from the latest StartCarsAudioTracking call.
        StopCoroutine(currentCarsAudioTracking);
    }
    #endregion MainEvents

    #region HANDLERS

    protected void handleCarOnTurnOn(CarStatusController _car)
    {
        AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_Car_On, _car.transform.position);
    }

    protected void handleCarOnTurnOff(CarStatusController _car)
    {
        AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_Car_Off, _car.transform.position);
    }

    protected void handleOnCarStatusChanged(CarStatusController _car, CarStatus _status, float _value)
    {
        AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_Car_Off, _car.transform.position);
    }

    protected void handelOnCarSpeedChanged(CarStatusController _car, float _speed)
    {
    }
    #endregion HANDLERS

    /// <summary>
    /// Keeps the array itself rather than a copy, and adds handlers to each car without removing
    /// any.
    /// </summary>
    public void Set(CarStatusController[] _cars)
    {
        cars = _cars;
        for (int i = 0; i < _cars.Length; i++)
        {
            _cars[i].OnTurnOn += handleCarOnTurnOn;
            _cars[i].OnTurnOff += handleCarOnTurnOff;
            _cars[i].OnCarStatusChanged += handleOnCarStatusChanged;
            _cars[i].OnCarSpeedChanged += handelOnCarSpeedChanged;
        }
    }
}
