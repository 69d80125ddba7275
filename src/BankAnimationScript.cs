/*
 * Animates the bank. Each frame it shows coin stacks in proportion to how full the bank is and
 * sets the animator's "full" flag. While the bank is not full, it drops single coins on a timer
 * for income below 1 per second, or sets speed flags for faster income.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;
using BrarimexCommon;

[RequireComponent(typeof(Animator))]
public class BankAnimationScript : MonoBehaviour
{

    public GameObject[] coinStacks = new GameObject[5];
    Animator _animator;
    float incomePerSecond;
    float timer;
    float fillpercentage;

    void Start()
    {
        _animator = GetComponent<Animator>();

    }

    void OnEnable()
    {
        incomePerSecond = Manager.Get<PlaceableManager>().passiveIncome.incomePerSecond;
        // Seconds per coin: an income of 0.25 per second gives one drop every 4 seconds.
        timer = 1/incomePerSecond;
    }


    void Update()
    {
        fillpercentage = Manager.Get<CurrencyBankManager>().bankedReal / Manager.Get<CurrencyBankManager>().bankLimit;
        ActivateStacks(fillpercentage);

        _animator.SetBool("full", Manager.Get<CurrencyBankManager>().limitReached);

        if (Manager.Get<CurrencyBankManager>().limitReached)
            return;

        if(incomePerSecond<1f)
        {

            if(timer<=0)
            {
                DropCoin();
                timer = 1/incomePerSecond;
            }

            // Unscaled time keeps coins dropping while menus hold timeScale at 0.
            timer -= Time.unscaledDeltaTime;

        }
        if(incomePerSecond>=1f)
        {

            _animator.SetBool("lowSpeed", true);


        }
        // Above 2 per second, midSpeed replaces lowSpeed; from 1 to 2 per second, only lowSpeed is
        // set.
        if(incomePerSecond>2f)
        {
            _animator.SetBool("lowSpeed", false);
            _animator.SetBool("midSpeed", true);
        }
         
        

    }

    void ActivateStacks(float fill)
    {
        for (int i = 0; i < coinStacks.Length; i++)
        {
            // Stack i shows when (i+1)/Length is at most fill. With 5 stacks and a fill of 0.5,
            // stacks 0 and 1 (0.2 and 0.4) show, and stack 2 (0.6) does not.
            if ((i +1f)/coinStacks.Length <=fill)
            {
                coinStacks[i].SetActive(true);
            }
            else
            {
                coinStacks[i].SetActive(false);
            }

        }

    }
	

    public void DropCoin()
    {
        _animator.SetTrigger("DropCoin");
    }
}
