       01  M-CUSTOMER.
           05  M-CUST-ID        PIC 9(6).
           05  M-CUST-NAME      PIC X(30).
           05  M-CUST-BALANCE   PIC S9(7)V99 COMP-3.
           05  M-CUST-SPARE     PIC X(10).
