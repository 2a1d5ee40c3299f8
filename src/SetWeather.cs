/*
 * On each Event, looks up the scene's WeatherMan and switches it to the chosen weather type.
 */
using UnityEngine;

[AddComponentMenu("Events/Set Weather")]
public class SetWeather : MonoBehaviour {

    public WeatherMan.WeatherTypes weather;
    WeatherMan wman;

    private void Event(object o) {
        wman = (WeatherMan)FindObjectOfType(typeof(WeatherMan));
        wman.SetWeather(weather);
    }

}
