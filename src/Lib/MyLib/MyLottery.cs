/*
 * Draws one element of a list at random, with weights that grow with the square of each position.
 * MyRandom supplies the bounded random integers, each seeded from a cryptographic source.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

// 抽選クラス。（荷重平均）

namespace MyLib {
    public class MyLottery<T> {
        public MyLottery() { }

        public T Roulette(List<T> lotterys) {

            int DenominatorMax = 0;  // 乱数の上限値
            List<int> numerators = new List<int>();

            // 個数分ルーレットのルール生成
            for (int i = 1; i <= lotterys.Count; i++) {
                // Weights run 1, 4, 9 and so on. For three items the total is 14: rand 0 picks the
                // first, 1 to 4 the second, and 5 to 13 the third.
                int n = i * i;
                numerators.Add(n);
                DenominatorMax += n;
            }

            int rand = MyRandom.Get(DenominatorMax);

            // 抽選した結果値を返す
            int p = 0;
            for (int i = 0; i < lotterys.Count; i++) {
                p = p + numerators[i];
                if (rand < p) {
                    return lotterys[i];
                }
            }
            // Reached for an empty list, where the total is 0 and Next(0) returns 0.
            return default(T);
        }

        public T RouletteReverse(List<T> lotterys) {
            // 並び順を逆にしたリストにする
            List<T> temp = new List<T>();
            foreach (T data in lotterys) {
                // The reversed copy gives the first item the heaviest weight and leaves the input
                // unchanged.
                temp.Insert(0, data);
            }
            return Roulette(temp);
        }
    }

    // 乱数生成クラス
    public static class MyRandom {
        public static int Get() {
            return Get(100);
        }

        // 最大値制限乱数
        public static int Get(int x) {
            //「RNGCryptoServiceProvider」で乱数のシードを取得
            byte[] seedArray = new byte[4];
            RNGCryptoServiceProvider rnCrypt = new RNGCryptoServiceProvider();
            rnCrypt.GetBytes(seedArray);

            //先ほどのシードを引数に「System.Random」のインスタンスを生成
            Random clsRandom = new Random(BitConverter.ToInt32(seedArray, 0));
            // A new Random is seeded on every call, and Next(x) returns 0 through x minus 1.
            return clsRandom.Next(x);
        }

        // 1/2の確率でtrueを返す
        public static bool CoinToss() {
            // Get() yields 0 to 99, so 50 of the 100 values count as true.
            return Get() < 50;
        }
    }
}
